/*
 * Connection lifecycle shared by client proxies: connect with a client context, query state,
 * disconnect, dispose.
 */
using System;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

namespace Pelnolia.Diagnostic.Server.Adapter.Interface
{
    public interface IVPClientProxy: IDisposable    {
        bool IsConnected { get;}
        void Connect(IVPDiagnosticClient adapterClientContext);
        void DisConnect();
    }
}
