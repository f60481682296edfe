/*
 * Creates and caches one instance of T per closed generic type, using double-checked locking and
 * reflection on a non-public parameterless constructor.
 */
namespace Pelnolia.VPSystem.VPManagement {
    using System;
    using System.Reflection;
    using VPException;
    using VPManagement.Logging;

    public static class VPSingleton<T> where T : class {
        private static volatile T _instance;
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// lazy instantiation에 대한 싱글 톤을 리턴
        /// </summary>
        public static T Instance {
            // The fast path reads the volatile field without locking; only a null read enters
            // ResetAndGetInstance.
            get { return _instance ?? ResetAndGetInstance(); }
        }

        public static object Synclock {
            get { return SyncRoot; }
        }

        private static T ResetAndGetInstance() {
            lock (Synclock) {
                // The second null check inside the lock keeps two threads that both saw null from
                // building two instances.
                if (_instance == null)
                    GetInstance();
            }
            return _instance;
        }

        private static void GetInstance() {
            ConstructorInfo constructorInfo;

            try {
                constructorInfo = typeof (T).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            } catch (Exception e) {
                throw new VPSingletonException(e);
            }
            // IsAssembly is true for an internal constructor, which is refused like a missing one;
            // private or protected ones pass.
            if (constructorInfo == null
                || constructorInfo.IsAssembly) {
                throw new VPSingletonException("A private or protected constructor is missing for '" + typeof (T).Name + "'.");
            }

            try {
                _instance = (T) constructorInfo.Invoke(null);
            } catch (Exception e) {
                // A throwing constructor is only logged, leaving _instance null, so Instance
                // returns null and the next access tries again.
                VPLoggingFunctions.Error("VPSingleton<T>", "Error during Invoke of VPSingleton<T> " + e);
            }
        }
    }
}
