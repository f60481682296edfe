using System.Collections.Generic;

using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPOnlineManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    ///     Interface for a variable for the enumeration of the DataType TYPE / STRUCT / CHARS and ARRAY OF.
    /// </summary>
    public interface IVPS7VariableEnumeratorSource : IVPAddressCalculatorSource, IVPS7Variable, IVPS7VariableProperties
    {
        #region Events

        /// <summary>
        ///     Event occurs where the variable table content changes. Used inform the active HMI screen of the variable within
        ///     the device variable communication list...
        /// </summary>
        event DVPVariableTableContextChangeDelegate VariableContentChanged;

        #endregion

        #region Properties

        /// <summary>
        ///     Returns a boolean value indicating if the variable value can be edited.
        /// </summary>
        bool IsValueEditable { get; }

        /// <summary>
        /// Value of the variable; on a data type change the prior type is kept in the value's
        /// S7DataTypeSubstituation so the user can be told.
        /// </summary>
        IVPS7VariableValue Value { get; set; }

        /// <summary>
        /// True when the last validation of the current value failed; InValidValueError then holds
        /// the message.
        /// </summary>
        bool IsValueError { get; }

        string InValidValueError { get; }

        bool IsOnline { get; }

        IEnumerable<IVPS7VariableEnumeratorItem> VectorItems { get; }

        /// <summary>
        /// Set when the data type of the variable changed, so dependent values and vector items can
        /// be rebuilt.
        /// </summary>
        bool DataTypeChanged { get; set; }

        #endregion

        #region functions

        /// <summary>
        /// With notify false the check runs without raising change notices, for bulk validation.
        /// </summary>
        bool ValidateVariableValue(bool notify = true);

        /// <summary>
        /// Keys are value indexes; actualValues selects actual values instead of initial values.
        /// </summary>
        IDictionary<int, object> StartupValues(bool actualValues);

        System.Threading.Tasks.Task<bool> AsyncCreateArrayStartupValues();

        void SubstituateArrayOfTypeValues(bool clearCollection, IList<VPS7VariableEnumerationItem<IVPS7VariableEnumeratorSource>> vectors);

        void RestoreStartupValues(bool isActual);

        /// <summary>
        /// isInitialValue picks the initial value slot at valueIndex, otherwise the actual value
        /// slot.
        /// </summary>
        IVPS7VariableValue this[int valueIndex, bool isInitialValue] { get; set; }

        bool IsSubVariableValueEditable();

        void ExtractCodeUnitVariables(Pelnolia.S7System.S7Datatype.VPS7DataType datatype);

        #endregion
    }
}
