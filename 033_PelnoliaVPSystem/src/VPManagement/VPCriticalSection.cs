namespace Pelnolia.VPSystem.VPManagement {
    using System.Threading;

    /// <summary>
    /// 거지 같이 복잡해 보이지만 결국 TLS-Threading-ReaderWriterLockSlim 자원을 할당만 해주는 덩어리입니다.
    /// </summary>
    public class VPCriticalSection : ReaderWriterLockSlim {
        /// <summary>
        /// Adds nothing to ReaderWriterLockSlim. With NoRecursion, re-entering a held lock on the
        /// same thread throws LockRecursionException. Dispose it like any ReaderWriterLockSlim.
        /// </summary>
        public VPCriticalSection(LockRecursionPolicy recursionPolicy) : base(recursionPolicy) { }
    }
}
