/*
 * Lazily created singleton that lets an owner register delegates under a string key, remove them
 * one by one or all at once, and call them later by key. Every operation forwards to the shared
 * VPEventHandlerCache: registration passes handler, owner and key to Add, removal passes the same
 * three to Remove, and invocation fetches either the owner's delegate for a key or the group of
 * delegates the cache returns for that key. Each fetched delegate is called through DynamicInvoke
 * with loosely typed arguments. Errors during lookup or invocation are caught and their messages
 * handed to VPDebugProvider.Fail instead of propagating.
 */
namespace Pelnolia.VPSystem.VPManagement {
    using System;
    using VPTypes.Interfaces;

    /// <summary>
    /// Every member is an explicit IVPDynamicEventManager implementation, so the methods are
    /// reachable only through that interface, which is also the type Instance hands out.
    /// </summary>
    public class VPDynamicEventManager : IVPDynamicEventManager {

        /// <summary>
        /// 그룹 핸들러의 외부 노출 싱글톤 인스턴스입니다.
        /// </summary>
        public static IVPDynamicEventManager Instance {
            // The Lazy uses its default thread-safe mode, so the first read on any thread runs the
            // factory once and every later read returns that same object.
            get { return LazyInstance.Value; }
        }

        /// <summary>
        /// 전역 보자입니다.
        /// </summary>
        private static readonly Lazy<IVPDynamicEventManager> LazyInstance = new Lazy<IVPDynamicEventManager>(() => new VPDynamicEventManager());

        /// <summary>
        /// 기본 생성자는 자유 작성합니다.
        /// </summary>
        protected VPDynamicEventManager() { }



        #region 핸들러 추가 / 제거 / 제거-모두 (IVPDynamicEventManager interface member)

        /// <summary>
        /// 핸들러를 등록합니다.
        /// </summary>
        /// <param name="owner">소유주 등록받아 등록합니다.</param>
        /// <param name="handlerKey">등록하고자하는 핸들러의 프로시져명입니다.</param>
        /// <param name="handler">등록하고자하는 프로시져의 Delegate 검체입니다.</param>
        void IVPDynamicEventManager.RegisterHandler(IVPGlobalEventCacheOwner owner, string handlerKey, Delegate handler) {
            // The untyped overload accepts any delegate already held as Delegate; the typed
            // overloads below let a lambda or method group be passed directly, and all of them
            // store through the same Add call with handler, owner and key in that order.
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler(IVPGlobalEventCacheOwner owner, string handlerKey, Action handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TParam3>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TParam3, TParam4>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4, TParam5> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        /// <summary>
        /// The Func overloads are stored exactly like the Action ones; the result type matters only
        /// when InvokeHandler&lt;TResult&gt; casts the returned object.
        /// </summary>
        void IVPDynamicEventManager.RegisterHandler<TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TResult> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TResult> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TResult> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TParam3, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TResult> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TParam3, TParam4, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TResult> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TParam5, TResult> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }
        /// <summary>
        /// Six parameters is the largest arity with a typed overload here; a delegate with more
        /// must be passed through the Delegate overload.
        /// </summary>
        void IVPDynamicEventManager.RegisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult> handler) {
            VPEventHandlerCache.Instance.Add(handler, owner, handlerKey);
        }

        /// <summary>
        /// 소유주의 모든 핸들러를 등록 해제합니다.
        /// </summary>
        /// <param name="owner">등록해제하고자 하는 소유주입니다.</param>
        void IVPDynamicEventManager.UnregisterAll(IVPGlobalEventCacheOwner owner) {
            // Removes every delegate the cache holds for this owner, whatever key each was
            // registered under, instead of one key at a time.
            VPEventHandlerCache.Instance.ClearDelegates(owner);
        }

        /// <summary>
        /// 소유주의 핸들러가 핸들러 이름과 델리게이터를 등록 해제합니다.
        /// </summary>
        /// <param name="owner">등록해제하고자 하는 소유주입니다.</param>
        /// <param name="handlerKey">등록해제하고자 하는 핸들러 이름입니다.</param>
        /// <param name="handler">등록해제하고자 하는 핸들러입니다.</param>
        void IVPDynamicEventManager.UnregisterHandler(IVPGlobalEventCacheOwner owner, string handlerKey, Delegate handler) {
            // Forwards handler, owner and key to Remove in the same order Add received them, so
            // the cache can match the earlier registration.
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler(IVPGlobalEventCacheOwner owner, string handlerKey, Action handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TParam3>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TParam3, TParam4>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4, TParam5> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>(IVPGlobalEventCacheOwner owner, string handlerKey, Action<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TResult> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TResult> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TResult> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TParam3, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TResult> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TResult> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TParam5, TResult> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }
        void IVPDynamicEventManager.UnregisterHandler<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult> handler) {
            VPEventHandlerCache.Instance.Remove(handler, owner, handlerKey);
        }

        #endregion



        #region 핸들러 호출 Invoker

        /// <summary>
        /// 동적 이벤트 핸들러의 익명 호출 처리입니다.
        /// </summary>
        /// <param name="owner">핸들러 소유주</param>
        /// <param name="handlerKey">핸들러 이름</param>
        void IVPDynamicEventManager.InvokeHandler(IVPGlobalEventCacheOwner owner, string handlerKey) {
            // Lookup and call share one try, so a failure in either reaches the single catch
            // below.
            try {
                Delegate handler = VPEventHandlerCache.Instance.Fetch<Delegate>(owner, handlerKey);
                // A null fetch result skips the call through ?., so an unknown owner or key does
                // nothing; calling a handler that expects parameters with none makes DynamicInvoke
                // throw TargetParameterCountException, which is caught below.
                handler?.DynamicInvoke();
            }
            catch (Exception ex) {
                // Only the message is kept; when the handler itself throws, DynamicInvoke wraps
                // that exception in a TargetInvocationException, so this message is the wrapper's
                // and the inner exception's text is not passed on.
                VPDebugProvider.Fail(ex.Message);
            }
        }

        /// <summary>
        /// 동적 이벤트 핸들러의 익명 호출 처리입니다.
        /// </summary>
        /// <param name="owner">핸들러 소유주</param>
        /// <param name="handlerKey">핸들러 이름</param>
        /// <param name="parameters">핸들러 파라미터</param>
        void IVPDynamicEventManager.InvokeHandler(IVPGlobalEventCacheOwner owner, string handlerKey, params object[] parameters) {
            try {
                Delegate handler = VPEventHandlerCache.Instance.Fetch<Delegate>(owner, handlerKey);
                // Arguments are matched by position and type to the registered signature: a
                // handler registered as Action<int, string> needs parameters 5, "a", while passing
                // "a", 5 makes DynamicInvoke throw ArgumentException. A lone null argument binds
                // to the params array itself, which DynamicInvoke treats as an empty argument
                // list.
                handler?.DynamicInvoke(parameters);
            }
            catch (Exception ex) {
                VPDebugProvider.Fail(ex.Message);
            }
        }

        /// <summary>
        /// 동적 이벤트 핸들러의 익명 호출 처리입니다.
        /// </summary>
        /// <param name="handlerKey">핸들러 이름</param>
        void IVPDynamicEventManager.InvokeHandler(string handlerKey) {
            // The try encloses the whole loop, so if one handler throws, the handlers after it in
            // the group are not called; with three handlers where the second throws, the third
            // never runs.
            try {
                //같은 이름의 핸들러 그룹 호출처리
                foreach (Delegate handler in VPEventHandlerCache.Instance.FetchGroup<Delegate>(handlerKey)) {
                    // Every handler in the group is called with no arguments, so all of them must
                    // be parameterless.
                    handler?.DynamicInvoke();
                }
            }
            catch (Exception ex) {
                // Reports only the first failure, since the loop has already been left.
                VPDebugProvider.Fail(ex.Message);
            }
        }

        /// <summary>
        /// 동적 이벤트 핸들러의 익명 호출 처리입니다.
        /// </summary>
        /// <param name="handlerKey">핸들러 이름</param>
        /// <param name="parameters">핸들러 파라미터</param>
        void IVPDynamicEventManager.InvokeHandler(string handlerKey, params object[] parameters) {
            // Each handler in the group receives the same parameters array, so they all need a
            // signature compatible with it; one mismatch throws and ends the loop for the handlers
            // after it.
            try {
                //같은 이름의 핸들러 그룹 호출처리
                foreach (Delegate handler in VPEventHandlerCache.Instance.FetchGroup<Delegate>(handlerKey)) {
                    handler?.DynamicInvoke(parameters);
                }
            }
            catch (Exception ex) {
                VPDebugProvider.Fail(ex.Message);
            }
        }

        /// <summary>
        /// 동적 이벤트 핸들러의 익명 호출 처리입니다.
        /// </summary>
        /// <param name="owner">핸들러 소유주</param>
        /// <param name="handlerKey">핸들러 이름</param>
        /// <returns>핸들러 실행 후 리턴값</returns>
        TResult IVPDynamicEventManager.InvokeHandler<TResult>(IVPGlobalEventCacheOwner owner, string handlerKey) {
            try {
                Delegate handler = VPEventHandlerCache.Instance.Fetch<Delegate>(owner, handlerKey);
                // No handler gives default(TResult). Otherwise the object from DynamicInvoke is
                // cast: a boxed value unboxes only to its exact type, so a Func<int> read as
                // InvokeHandler<long> throws InvalidCastException, and a handler returning void
                // gives null, which throws for a value-type TResult and yields null for a
                // reference type; both throws are caught.
                return handler == null ? default(TResult) : (TResult)handler.DynamicInvoke();
            }
            catch (Exception ex) {
                VPDebugProvider.Fail(ex.Message);
            }
            // Reached only after a caught exception, so a failed call returns the same
            // default(TResult) as a missing handler or a handler that returned the default, and
            // callers cannot tell these apart.
            return default(TResult);
        }

        /// <summary>
        /// 동적 이벤트 핸들러의 익명 호출 처리입니다.
        /// </summary>
        /// <param name="owner">핸들러 소유주</param>
        /// <param name="handlerKey">핸들러 이름</param>
        /// <param name="parameters">핸들러 파라미터</param>
        /// <returns>핸들러 실행 후 리턴값</returns>
        TResult IVPDynamicEventManager.InvokeHandler<TResult>(IVPGlobalEventCacheOwner owner, string handlerKey, params object[] parameters) {
            try {
                Delegate handler = VPEventHandlerCache.Instance.Fetch<Delegate>(owner, handlerKey);
                // Combines the argument matching of the params overload with the result cast
                // above; either a mismatched argument or a wrong TResult ends in the catch and the
                // default return.
                return handler == null ? default(TResult) : (TResult)handler.DynamicInvoke(parameters);
            }
            catch (Exception ex) {
                VPDebugProvider.Fail(ex.Message);
            }
            return default(TResult);
        }

        #endregion
    }
}
