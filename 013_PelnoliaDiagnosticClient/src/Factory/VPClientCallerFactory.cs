/*
 * Hands out one shared factory that turns each EVPCallerTypes value into a new caller object;
 * every CreateCaller call builds a fresh caller, and so a fresh proxy, instead of reusing one.
 */
using Pelnolia.Diagnostic.Client.Enumeration;
using Pelnolia.Diagnostic.Client.Implement;
using Pelnolia.Diagnostic.Client.Interface;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Diagnostic.Client.Factory
{
    public class VPClientCallerFactory
    {
        public static VPClientCallerFactory Instance()
        {
            return VPSingleton<VPClientCallerFactory>.Instance;
        }

        private VPClientCallerFactory()
        {
        }

        /// <summary>
        /// Any value outside the two named members, such as (EVPCallerTypes)5, falls to default and
        /// throws.
        /// </summary>
        public IVPDiagClientCaller CreateCaller(EVPCallerTypes type)
        {
            switch (type)
            {
                case EVPCallerTypes.CommunicationServer:
                    return new VPDiagClientCallerComService();
                case EVPCallerTypes.OnlineController:
                    return new VPDiagClientCallerOnlineController();
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
