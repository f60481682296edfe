namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Operand area of a value sent to the device. A value carries the S7 operand code as it is
    /// (0x100 output, 0x101 input, 0x102 memory, ...); 0 means no operand area.
    /// </summary>
    public enum EVPValueOperants : ushort
    {
        V_UNDEFINED = 0
    }
}
