/*
 * Keeps one process-wide set of framework services behind a single static instance, and raises
 * BindingInitialized whenever a change-tracked service slot receives a different object. Most
 * members are explicit interface implementations, so the class reaches its own members through the
 * _self field typed as IVPBindingManager. The settings and consistency services come from their
 * own singletons rather than stored fields, and the progress extension is created on first read.
 * Project tree notifications can be suspended, and lifting the suspension raises one notification.
 * The finalizer disposes the command manager of whatever model-view manager is bound at that
 * moment.
 */
using System;
using System.Threading;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.DragDropManagement;
using Pelnolia.VPSystem.VPManagement.ExceptionManagement;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPManagement.Themes;
using Pelnolia.VPSystem.VPManagement.ToolJunction;
using Pelnolia.VPSystem.VPManagement.UserManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes.Interfaces;

// ReSharper disable once CheckNamespace
namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Holds the shared services of the framework and announces each newly assigned service.
    /// </summary>
    public class VPBindingManager : IVPBindingManager, IVPGlobalEventCacheOwner, IVPDiagnosticalExtension
    {
        /// <summary>
        /// Created once when the type is first used, and the private constructor allows no other
        /// creation from outside. It is a writable field, so assigning a new object replaces the
        /// whole set of bound services, along with the handlers attached to the old one.
        /// </summary>
        public static IVPBindingManager Instance = new VPBindingManager();

        /// <summary>
        /// Holds this typed as the interface, because explicitly implemented members such as
        /// ModelViewManager and NotifyProjectTree cannot be called by name on the class type.
        /// </summary>
        private readonly IVPBindingManager _self;
        private IVPFrameworkStartupMachine _frameworkStartupMachine;
        private IVPUserManagement _userManagement;
        private IVPModelViewManager _modelViewManager;
        private IVPDataManagement _dataManagement;
        private IVPCatalogManager _catalogManager;
        private IVPCommunicationConnector _communicationConnector;
        private IVPLogManager _logManager;
        private IVPCompilerManagerHolder _compilerManagerHolder;
        private IVPConfigurationManager _configurationManager;
        private IVPDragDropManager _dragDropManager;
        private IVPOutputManager _outputManager;
        private IVPExceptionHandler _exceptionHandler;
        private IVPClipboardProvider _clipboard;
        private IVPThemeManager _themeManager;
        private IVPProgressExtension _progressInstance;
        /// <summary>
        /// Read by NotifyProjectTree. While it is true, notifications are dropped rather than
        /// queued.
        /// </summary>
        private bool _isNotifyProjectTreeSuspended;
        private IVPProjectTreeActionManager _projectTreeActionManager;

        /// <summary>
        /// Handlers run synchronously on the thread that calls the setter, and they receive the
        /// newly assigned service. Clearing a non-null slot to null also raises the event, with
        /// null as the service, because the setters only compare references.
        /// </summary>
        public event EventHandler<VPBindingInitializedEventArgs> BindingInitialized;

        private VPBindingManager()
        {
            _self = this;
        }

        /// <summary>
        /// Runs on the finalizer thread at a time the garbage collector chooses, and does nothing
        /// unless a model-view manager with a command manager is bound. The registered commands are
        /// checked before disposal. Disposal happens only if the command manager implements
        /// IDisposable.
        /// </summary>
        ~VPBindingManager()
        {
            var commandManager = _self.ModelViewManager?.CommandManager;
            if (commandManager == null)
                return;

            commandManager.CheckEmptyRegisteredCommands();
            (commandManager as IDisposable)?.Dispose();
        }

        #region [ZONE Switches]

        /// <summary>
        /// These switches are plain stored values with no change event. They start as false, and
        /// the trace level starts at 0.
        /// </summary>
        bool IVPBindingManager.IsVBockAwlImportExportActive { get; set; }

        bool IVPBindingManager.IsDiagSclDebuggerActive { get; set; }

        bool IVPBindingManager.IsMultiProjektExportActive { get; set; }

        bool IVPBindingManager.IsDiagObjectGraphActive { get; set; }

        bool IVPBindingManager.IsShowingExtendedTestInfoActive { get; set; }

        int IVPBindingManager.CommunicationTraceLevel { get; set; }

        bool IVPBindingManager.IsApplicationClosing { get; set; }

        #endregion

        #region [ZONE Services]

        /// <summary>
        /// Public and untracked, so assigning it raises no BindingInitialized event.
        /// </summary>
        public IVPStartupArgumentManager StartupArgumentManager { get; set; }

        IVPFrameworkStartupMachine IVPBindingManager.FrameworkStartupMachine
        {
            get => _frameworkStartupMachine;
            set
            {
                // Assigning the instance that is already stored does nothing, so subscribers are
                // not told twice. For example, assigning A raises one event, assigning A again
                // raises none, and assigning B raises a second event. Every tracked setter below
                // follows this pattern.
                if (ReferenceEquals(_frameworkStartupMachine, value)) return;
                _frameworkStartupMachine = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPUserManagement IVPBindingManager.UserManagement
        {
            get => _userManagement;
            set
            {
                if (ReferenceEquals(_userManagement, value)) return;
                _userManagement = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPThemeManager IVPBindingManager.ThemeManager
        {
            get => _themeManager;
            set
            {
                if (ReferenceEquals(_themeManager, value)) return;
                _themeManager = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPModelViewManager IVPBindingManager.ModelViewManager
        {
            get => _modelViewManager;
            set
            {
                if (ReferenceEquals(_modelViewManager, value)) return;
                _modelViewManager = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPDataManagement IVPBindingManager.DataManagement
        {
            get => _dataManagement;
            set
            {
                if (ReferenceEquals(_dataManagement, value)) return;
                _dataManagement = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPCatalogManager IVPBindingManager.CatalogManager
        {
            get => _catalogManager;
            set
            {
                if (ReferenceEquals(_catalogManager, value)) return;
                _catalogManager = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPCommunicationConnector IVPBindingManager.CommunicationConnector
        {
            get => _communicationConnector;
            set
            {
                if (ReferenceEquals(_communicationConnector, value)) return;
                _communicationConnector = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPLogManager IVPBindingManager.LogManager
        {
            get => _logManager;
            set
            {
                if (ReferenceEquals(_logManager, value)) return;
                _logManager = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPCompilerManagerHolder IVPBindingManager.CompilerManagerHolder
        {
            get => _compilerManagerHolder;
            set
            {
                if (ReferenceEquals(_compilerManagerHolder, value)) return;
                _compilerManagerHolder = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPConfigurationManager IVPBindingManager.ConfigurationManager
        {
            get => _configurationManager;
            set
            {
                if (ReferenceEquals(_configurationManager, value)) return;
                _configurationManager = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        /// <summary>
        /// Has no setter and always returns the settings singleton, so it cannot be replaced
        /// through this manager.
        /// </summary>
        IVPSettingsManager IVPBindingManager.SettingsManager => VPSettingsManager.Instance;

        IVPDragDropManager IVPBindingManager.DragDropManager
        {
            get => _dragDropManager;
            set
            {
                if (ReferenceEquals(_dragDropManager, value)) return;
                _dragDropManager = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        /// <summary>
        /// Declared public rather than explicit, so it is also reachable on the class type. It uses
        /// the same change check and event as the other tracked slots.
        /// </summary>
        public IVPProjectTreeActionManager ProjectTreeActionManager
        {
            get => _projectTreeActionManager;
            set
            {
                if (ReferenceEquals(_projectTreeActionManager, value)) return;
                _projectTreeActionManager = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPOutputManager IVPBindingManager.OutputManager
        {
            get => _outputManager;
            set
            {
                if (ReferenceEquals(_outputManager, value)) return;
                _outputManager = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPExceptionHandler IVPBindingManager.ExceptionHandler
        {
            get => _exceptionHandler;
            set
            {
                if (ReferenceEquals(_exceptionHandler, value)) return;
                _exceptionHandler = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        IVPClipboardProvider IVPBindingManager.Clipboard
        {
            get => _clipboard;
            set
            {
                if (ReferenceEquals(_clipboard, value)) return;
                _clipboard = value;
                BindingInitialized?.Invoke(this, new VPBindingInitializedEventArgs(value));
            }
        }

        /// <summary>
        /// Like the S7 driver helper and the device tool data, this is an untracked auto-property
        /// that raises no event.
        /// </summary>
        IVPSplashScreenInstance IVPBindingManager.SplashScreenInstance { get; set; }

        IVPConsistencyManager IVPBindingManager.ConsistencyManager => VPConsistencyEngineManager.Instance;

        /// <summary>
        /// The first read creates a VPProgressExtension and caches it in _progressInstance, and
        /// later reads return that same object.
        /// </summary>
        IVPProgressExtension IVPBindingManager.GlobalProgressExtensionInstance => _progressInstance ?? (_progressInstance = new VPProgressExtension());

        public IVPDeviceToolData DeviceToolData { get; set; }

        IVPS7ComDriverHelper IVPBindingManager.S7ComDriverHelper { get; set; }

        #endregion

        #region [ZONE Project tree]

        /// <summary>
        /// Has no change check. Every assignment of false triggers a notification, even if the flag
        /// was already false.
        /// </summary>
        bool IVPBindingManager.IsNotifyProjectTreeSuspended
        {
            get => _isNotifyProjectTreeSuspended;
            set
            {
                _isNotifyProjectTreeSuspended = value;
                // Lifting the suspension sends a single notification, so a caller that batches
                // many tree changes under suspension gets one refresh at the end.
                if (!value)
                    _self.NotifyProjectTree();
            }
        }

        void IVPBindingManager.NotifyProjectTree()
        {
            // Calls made on background threads are dropped rather than marshalled to another
            // thread, and thread-pool threads are background threads. Calls made while suspended
            // are dropped in the same way.
            if (_self.IsNotifyProjectTreeSuspended || Thread.CurrentThread.IsBackground)
                return;

            // Raises a property change named "ProjectManager" on the model owner. The
            // null-conditional operators make this a no-op when no model-view manager or owner is
            // bound.
            _self.ModelViewManager?.ModelOwner?.OnPropertyChanged("ProjectManager");
        }

        #endregion

        #region [ZONE Diagnostics]

        /// <summary>
        /// Reports the runtime type name, so a derived type would report its own name here.
        /// </summary>
        string IVPDiagnosticalExtension.DiagnosticObjectTypeName => GetType().Name;

        string IVPDiagnosticalExtension.DiagnosticObjectName => "Binding-Manager";

        string IVPDiagnosticalExtension.DiagnosticObjectOwnerName => string.Empty;

        /// <summary>
        /// Always false, which marks this manager as not belonging to a project's children.
        /// </summary>
        bool IVPGlobalEventCacheOwner.IsProjectChildren => false;

        #endregion
    }
}
