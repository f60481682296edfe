using System;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Keyed handler cache scoped by owner. Handlers are stored as delegates under a string key,
    /// and the typed overloads cover up to six parameters with or without a result. The overloads
    /// without an owner look up the handler by key only. When invoking, the parameters count and
    /// types have to match the registered delegate. The TResult in InvokeHandler must match the
    /// handler's return type. UnregisterHandler removes one delegate by key, while UnregisterAll
    /// removes every handler of an owner. An owner should call UnregisterAll before it goes away,
    /// so that the cache no longer holds its delegates.
    /// </summary>
    public interface IVPDynamicEventManager
    {
        /// <summary>
        /// Invokes the handler of an cached action, which has no net parameters.
        /// </summary>
        /// <param name="handlerKey">The handler key.</param>
        void InvokeHandler(string handlerKey);

        /// <summary>
        /// Invokes the handler of an cached action, which has net parameters.
        /// </summary>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="parameters">The parameters.</param>
        void InvokeHandler(string handlerKey, params object[] parameters);

        /// <summary>
        /// Invokes the handler of an cached action with specified owner, which has no net parameters.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        void InvokeHandler(IVPGlobalEventCacheOwner owner, string handlerKey);

        /// <summary>
        /// Invokes the handler of an cached action with specified owner, which has net parameters.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="parameters">The parameters.</param>
        void InvokeHandler(IVPGlobalEventCacheOwner owner, string handlerKey, params object[] parameters);

        /// <summary>
        /// Invokes the handler.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <returns>TResult.</returns>
        TResult InvokeHandler<TResult>(IVPGlobalEventCacheOwner owner, string handlerKey);

        /// <summary>
        /// Invokes the handler.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>TResult.</returns>
        TResult InvokeHandler<TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, params object[] parameters);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler(IVPGlobalEventCacheOwner owner, string handlerKey, Delegate handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler(IVPGlobalEventCacheOwner owner, string handlerKey, Action handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TResult> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey,
                                               Func<TParam1, TResult> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2>(IVPGlobalEventCacheOwner owner, string handlerKey,
                                               Action<TParam1, TParam2> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey,
                                                        Func<TParam1, TParam2, TResult> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TParam3>(IVPGlobalEventCacheOwner owner, string handlerKey,
                                                        Action<TParam1, TParam2, TParam3> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TParam3, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey,
                                                                 Func<TParam1, TParam2, TParam3, TResult> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TParam3, TParam4>(IVPGlobalEventCacheOwner owner, string handlerKey,
                                                                 Action<TParam1, TParam2, TParam3, TParam4> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TParam3, TParam4, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TResult> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TParam5">The type of the t param5.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4, TParam5> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TParam5">The type of the t param5.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TParam5, TResult> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TParam5">The type of the t param5.</typeparam>
        /// <typeparam name="TParam6">The type of the t param6.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6> handler);

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TParam5">The type of the t param5.</typeparam>
        /// <typeparam name="TParam6">The type of the t param6.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void RegisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult>(
            IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult> handler);

        /// <summary>
        /// Unregisters all.
        /// </summary>
        /// <param name="owner">The owner.</param>
        void UnregisterAll(IVPGlobalEventCacheOwner owner);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler(IVPGlobalEventCacheOwner owner, string handlerKey, Delegate handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler(IVPGlobalEventCacheOwner owner, string handlerKey, Action handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TResult> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TResult> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TResult> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TParam3>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TParam3, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TResult> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TParam3, TParam4>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TResult> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TParam5">The type of the t param5.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4, TParam5> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TParam5">The type of the t param5.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TParam5, TResult> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TParam5">The type of the t param5.</typeparam>
        /// <typeparam name="TParam6">The type of the t param6.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6> handler);

        /// <summary>
        /// Unregisters the handler.
        /// </summary>
        /// <typeparam name="TParam1">The type of the t param1.</typeparam>
        /// <typeparam name="TParam2">The type of the t param2.</typeparam>
        /// <typeparam name="TParam3">The type of the t param3.</typeparam>
        /// <typeparam name="TParam4">The type of the t param4.</typeparam>
        /// <typeparam name="TParam5">The type of the t param5.</typeparam>
        /// <typeparam name="TParam6">The type of the t param6.</typeparam>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="owner">The owner.</param>
        /// <param name="handlerKey">The handler key.</param>
        /// <param name="handler">The handler.</param>
        void UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey,
                                                                                       Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult> handler);
    }
}
