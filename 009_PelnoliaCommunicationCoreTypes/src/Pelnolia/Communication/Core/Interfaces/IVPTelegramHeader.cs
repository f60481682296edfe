namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Header of a telegram.
    /// </summary>
    public interface IVPTelegramHeader
    {
    }
}
