namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// A file listed by the device.
    /// </summary>
    public interface IVPFile
    {
        string FileName { get; }
    }
}
