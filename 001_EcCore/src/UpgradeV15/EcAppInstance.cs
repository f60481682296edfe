/*
 * Holds one application context: a configuration, an ENI file and an EMI manager. It passes
 * notifications from the core and from the ENI engine to an optional error handler. The
 * constructor creates the configuration first, then subscribes the core handler, and only then
 * builds the ENI file and loads the EMI manager. Dispose releases the ENI file and every
 * configured device, then drops all three references.
 */
using System;
using EcConfiguration = EcCore.EcConfiguration;
using EcEmiManager = EcCore.EcEmiManager;

#pragma warning disable 67

namespace EcCore.UpgradeV15
{
    public class EcAppInstance : EcEniEngine.EcEniFile.IErrorHandler, IDisposable
    {
        private readonly IErrorHandler _errorHandler;

        #region Notification events

        internal delegate void NotificationHandler(EcCoreCode code, params object[] args);
        internal event NotificationHandler NotificationEvent;
        /// <summary>
        /// HideErrors mutes every core notification, not only errors; ENI engine notifications are
        /// not affected by it.
        /// </summary>
        internal void Notify(EcCoreCode code, params object[] args)
        {
            if (HideErrors)
            {
                return;
            }
            NotificationEvent?.Invoke(code, args);
        }

        #endregion Notification events

        #region Properties

        public EcEniEngine.EcEniFile EniFile { get; private set; }
        public EcEmiManager EmiManager { get; private set; }
        public EcConfiguration Configuration { get; private set; }
        /// <summary>
        /// Both pass-through properties read EniFile, which Dispose sets to null.
        /// </summary>
        public EcEniEngine.EcEniEngineApp EniEngine => EniFile.EniEngine;
        public EcEniEngine.EcEsiManager EsiManager => EniFile.EsiManager;

        public bool HideErrors { get; set; }

        #endregion Properties

        #region Public methods

        public static EcEniEngine.IEcDataIo GlobalIoManager => EcEniEngine.EcEniFile.GlobalIoManager;

        #endregion Public methods

        #region Constructor and destructor

        public EcAppInstance(IErrorHandler errorHandler = null, EcEniEngine.IEcDataIo ioManager = null)
        {
            _errorHandler = errorHandler;

            Configuration = EcConfiguration.Create(this);

            // Without this subscription Notify would reach no handler, so core codes would never
            // get to the error handler.
            NotificationEvent += CoreNotificationHandler;

            EniFile = new EcEniEngine.EcEniFile(this, ioManager);
            EmiManager = new EcEmiManager();
            EmiManager.Load();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only a call through Dispose() releases anything; the false path frees nothing.
            if (!disposing)
            {
                return;
            }
            EniFile.Dispose();
            EniFile = null;
            EmiManager = null;
            foreach (var ethercatDevice in Configuration.Devices)
            {
                ethercatDevice.Dispose();
            }
            // Devices are disposed first and then removed, so the list does not keep references to
            // disposed devices.
            Configuration.Devices.Clear();
            Configuration = null;
        }

        #endregion Constructor and destructor

        #region Event handling

        public void HandleEniEngineNotification(EcEniEngine.EcEniEngineCode code, params object[] args)
        {
            // With no error handler given, both handlers drop the notification silently.
            _errorHandler?.HandleEniEngineNotification(code, args);
        }

        public void CoreNotificationHandler(EcCoreCode code, params object[] args)
        {
            _errorHandler?.HandleCoreNotification(code, args);
        }

        public interface IErrorHandler
        {
            void HandleEniEngineNotification(EcEniEngine.EcEniEngineCode code, params object[] args);
            void HandleCoreNotification(EcCoreCode code, params object[] args);
        }

        #endregion Event handling
    }
}
