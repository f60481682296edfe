/*
 * Hands out one shared factory through VPSingleton and builds client proxies by enum value:
 * CommunicationServer yields a new VPClientCommunicationProxy, MoreToBeDefine yields null, and any
 * other value throws ArgumentOutOfRangeException.
 */
using System;
using Pelnolia.Diagnostic.Server.Adapter.Enumeration;
using Pelnolia.Diagnostic.Server.Adapter.Interface;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Diagnostic.Server.Adapter.Factory
{
    public class VPClientProxyFactory
    {
        public static VPClientProxyFactory Instance()
        {
            return VPSingleton<VPClientProxyFactory>.Instance;
        }
        /// <summary>
        /// Private, so outside code reaches the factory only through Instance().
        /// </summary>
        private VPClientProxyFactory()
        {
        }

        public IVPClientProxy CreateProxy(EVPClientProxyType type)
        {
            switch (type)
            {
                case EVPClientProxyType.CommunicationServer:
                    return new VPClientCommunicationProxy();
                case EVPClientProxyType.MoreToBeDefine:
                    // Callers asking for this type get null back and must check for it.
                    return null;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }                           
        }
    }
}
