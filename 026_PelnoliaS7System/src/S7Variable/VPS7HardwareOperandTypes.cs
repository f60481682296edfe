using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    /// Operand types of the hardware variables that address the process image.
    /// </summary>
    public static class VPS7HardwareOperandTypes
    {
        public const EVPS7VariableOperandType InputAddresses = EVPS7VariableOperandType.Input;

        public const EVPS7VariableOperandType OutputAddresses = EVPS7VariableOperandType.Output;
    }
}
