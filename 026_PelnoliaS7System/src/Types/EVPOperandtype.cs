namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// This enumeration shows all different Operandtypes.
    /// </summary>
    public enum EVPOperandtype : byte
    {
        /// <summary>
        /// Zero is the default of the byte enum, so an unset operand type reads as UnKnown.
        /// </summary>
        UnKnown = 0,

        /// <summary>
        /// Operandtype is a Input.
        /// </summary>
        Input,

        /// <summary>
        /// Operandtype is a Output.
        /// </summary>
        Output,

        /// <summary>
        /// Operandtype is a Marker.
        /// </summary>
        Marker,

        /// <summary>
        /// Operandtype is a Time.
        /// </summary>
        Time,

        /// <summary>
        /// Operandtype is a Counter.
        /// </summary>
        Counter,

        /// <summary>
        /// Operandtype is a Peripheral Input.
        /// </summary>
        PInput,

        /// <summary>
        /// Operandtype is a Peripheral Output.
        /// </summary>
        POutput,

        /// <summary>
        /// Operandtype is a DataBlock.
        /// </summary>
        DB,

        /// <summary>
        /// Operandtype is a InstanceDataBlock.
        /// </summary>
        DI
    }
}
