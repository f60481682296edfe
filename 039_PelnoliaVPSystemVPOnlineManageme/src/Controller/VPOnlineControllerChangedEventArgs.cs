using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    /// <summary>
    /// A status change together with the data the answer carried.
    /// </summary>
    public class VPOnlineControllerChangedEventArgs<T> : VPOnlineControllerStatusChangedEventArgs
    {
        public T Data { get; }

        public VPOnlineControllerChangedEventArgs(EVPComStatus status, T data) : base(status)
        {
            Data = data;
        }
    }
}
