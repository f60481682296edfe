using System;

using Pelnolia.S7System.S7Value;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7OnlineItem
    /// </summary>
    public interface IVPS7OnlineItem
    {
        /// <summary>
        /// Gets the online value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        IVPS7VariableValue OnlineValue { get; }

        /// <summary>
        /// Gets the write value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        IVPS7VariableValue WriteValue { get; }

        /// <summary>
        /// Gets the value history.
        /// </summary>
        /// <value>
        /// The value history.
        /// </value>
        VPOnlineValueCollection ValueHistory { get; }

        /// <summary>
        /// Gets the address information.
        /// </summary>
        /// <value>
        /// The address information.
        /// </value>
        VPS7AddressInfoOnline AddressInfo { get; }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <value>
        /// The hash code.
        /// </value>
        int HashCode { get; }

        /// <summary>
        /// Determines if this VPS7OnlineItem is online <see cref="System.Boolean"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this VPS7OnlineItem is related to an existent <c>IVPS7OnlineFunction</c>; otherwise, <c>false</c>.
        /// </value>
        bool IsOnline { get; set; }

        /// <summary>
        /// Gets the operand type <see cref="EVPS7VariableOperandType"/>.
        /// </summary>
        /// <value>
        /// The type of the operand.
        /// </value>
        EVPS7VariableOperandType OperandType { get; }

        /// <summary>
        /// Gets a value indicating whether [is interval update].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is interval update]; otherwise, <c>false</c>.
        /// </value>
        bool IsIntervalUpdate { get; }

        /// <summary>
        /// Marks the value as changed and waiting to be written or rendered.
        /// </summary>
        bool IsDirty { get; set; }

        /// <summary>
        /// True while a write to the controller is in progress.
        /// </summary>
        bool IsWriting { get; }

        /// <summary>
        /// When set, the item is drawn again on the next render pass.
        /// </summary>
        bool IsPerformRender { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is reading forced].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is reading forced]; otherwise, <c>false</c>.
        /// </value>
        bool IsReadingForced { get; set; }

        /// <summary>
        /// Gets or sets the online error code.
        /// </summary>
        /// <value>
        /// The online error code.
        /// </value>
        byte OnlineErrorCode { get; set; }

        /// <summary>
        /// Gets the operand display format <see cref="EVPS7VariableValueDisplayFormat"/>.
        /// </summary>
        /// <value>
        /// The display format.
        /// </value>
        EVPS7VariableValueDisplayFormat DisplayFormat { get; }

        /// <summary>
        /// Reads the online value again and updates OnlineValue and ValueHistory.
        /// </summary>
        void Refresh();
    }
}
