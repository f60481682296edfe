namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Gateway a communication object reaches its device through.
    /// </summary>
    public interface IVPGateWay
    {
        void Disconnect();
    }
}
