/*
 * Holds one UI Dispatcher, taken from an Application or a Window through Init, inside a
 * VPSingleton so Invoke can run actions synchronously on that dispatcher's thread.
 */
namespace Pelnolia.VPSystem.VPManagement {
    using System;
    using System.Windows;
    using System.Windows.Threading;

    public class VPDispatcherHelper {
        private Dispatcher _uiDispatcher;

        public static VPDispatcherHelper Instance() {
            return VPSingleton<VPDispatcherHelper>.Instance;
        }

        /// <summary>
        /// Private so that construction goes only through VPSingleton, which looks up exactly this
        /// non-public parameterless constructor.
        /// </summary>
        private VPDispatcherHelper() { }

        public void Init(Application app) {
            _uiDispatcher = app.Dispatcher;
        }

        public void Init(Window app) {
            _uiDispatcher = app.Dispatcher;
        }

        /// <summary>
        /// Init must run first; before that _uiDispatcher is null and this call throws.
        /// </summary>
        public void Invoke(Action action) {
            _uiDispatcher.Invoke(action);
        }
    }
}
