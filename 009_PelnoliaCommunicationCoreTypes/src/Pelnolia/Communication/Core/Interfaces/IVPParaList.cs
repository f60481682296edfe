namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Parameter list of a telegram.
    /// </summary>
    public interface IVPParaList
    {
    }
}
