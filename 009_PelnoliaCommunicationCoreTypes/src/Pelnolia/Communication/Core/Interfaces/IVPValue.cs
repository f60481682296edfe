namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// An operand value that is read from or written to the device.
    /// </summary>
    public interface IVPValue
    {
    }
}
