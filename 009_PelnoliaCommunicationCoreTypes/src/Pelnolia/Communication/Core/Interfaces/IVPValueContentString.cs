namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Value content holding an S7 string.
    /// </summary>
    public interface IVPValueContentString : IVPValueContent
    {
    }
}
