/*
 * Combinable bit flags for compiler status: invalid-operation, operand and call-parameter bits,
 * three generic bits, and error, warning and assertion severity bits.
 */
using System;

namespace Pelnolia.S7System.CompilerManagement.Enumeration
{
    [Flags]
    public enum EVPCompilerStatusFlags : int
    {
        None                        = 0x0000, 
        
        OperationInvalid            = 0x0001,       // invalid operation
        OperandInvalid              = 0x0002,       // invalid operand
        CallParameterInvalid        = 0x0004,
        /// <summary>
        /// These three are named after their decimal values 8, 16 and 32.
        /// </summary>
        Flag8                       = 0x0008,
        Flag16                      = 0x0010,
        Flag32                      = 0x0020,

        Error                       = 0x0040,
        Warning                     = 0x0080,
        Assertion                   = 0x0100
    }
}
