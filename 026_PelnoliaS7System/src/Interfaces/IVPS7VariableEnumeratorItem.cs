using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7VariableEnumeratorItem
    /// </summary>
    public interface IVPS7VariableEnumeratorItem : IVPS7VariableProperties, IVPVariable, IVPGlobalEventCacheOwner,
                                                   IVPAddressCalculatorItem, IVPAddressOwner, IVPAddressVectorItem
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="IVPS7VariableEnumeratorItem"/> is plotter <see cref="System.Boolean"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is plotter; otherwise, <c>false</c>.
        /// </value>
        bool IsPlotter { get; }

        /// <summary>
        /// Gets the interval <see cref="System.UInt32"/> for online cyclic syncronization.
        /// </summary>
        /// <value>
        /// The interval.
        /// </value>
        uint Interval { get; }

        /// <summary>
        /// Allows to update the values.
        /// </summary>
        IVPS7VariableValue Value { get; set; }

        /// <summary>
        /// Current value, distinct from the Value used for updates.
        /// </summary>
        IVPS7VariableValue ActualValue { get; set; }


        /// <summary>
        /// Frees the resources of this item.
        /// </summary>
        /// <summary>
        /// Position of the item in the enumeration of its variable.
        /// </summary>
        int Index { get; set; }

        string Caption { get; }

        void Dispose();
    }
}
