using System;
using System.Windows.Media.Animation;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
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
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.Logicanalyzer;
using Pelnolia.VPSystem.VPTypes.Interfaces;


namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Interface to VP-core.
    /// </summary>
    public interface IVPBindingManager : IVPGlobalEventCacheOwner, IVPDiagnosticalExtension
    {
        /// <summary>
        /// Occurs when one of the singleton property was set
        /// </summary>
        event EventHandler<VPBindingInitializedEventArgs> BindingInitialized;

        /// <summary>
        /// Gets or sets the catalog manager.
        /// </summary>
        /// <value>The catalog manager.</value>
        IVPCatalogManager CatalogManager { get; set; }

        /// <summary>
        /// Gets or sets the clipboard manager.
        /// </summary>
        /// <value>The clipboard manager.</value>
        IVPClipboardProvider Clipboard { get; set; }

        /// <summary>
        /// Gets or sets the communication manager.
        /// </summary>
        /// <value>The communication manager.</value>
        IVPCommunicationConnector CommunicationConnector { get; set; }

        /// <summary>
        /// Gets or sets the communication trace level.
        /// </summary>
        int CommunicationTraceLevel { get; set; }

        /// <summary>
        /// Gets or sets the compile manager holder.
        /// </summary>
        /// <value>The compile manager holder.</value>
        IVPCompilerManagerHolder CompilerManagerHolder { get; set; }

        /// <summary>
        /// Gets or sets the configuration manager.
        /// </summary>
        /// <value>The configuration manager.</value>
        IVPConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Gets or sets the settings manager.
        /// </summary>
        /// <value>The settings manager.</value>
        IVPSettingsManager SettingsManager { get; }

        /// <summary>
        /// Gets or sets the project tree manager.
        /// </summary>
        /// <value>The projct tree manager.</value>
        IVPProjectTreeActionManager ProjectTreeActionManager { get; set; }

        /// <summary>
        /// Gets the consistency manager.
        /// </summary>
        /// <value>The consistency manager.</value>
        IVPConsistencyManager ConsistencyManager { get; }

        /// <summary>
        /// Gets or sets the datamanagement.
        /// </summary>
        /// <value>The datamanagement.</value>
        IVPDataManagement DataManagement { get; set; }

        /// <summary>
        /// Gets or sets the drag drop manager.
        /// </summary>
        /// <value>The drag drop manager.</value>
        IVPDragDropManager DragDropManager { get; set; }

        /// <summary>
        /// Gets or sets the exception handler.
        /// </summary>
        /// <value>The exception handler.</value>
        IVPExceptionHandler ExceptionHandler { get; set; }

        /// <summary>
        /// Gets or sets the framework starting machine.
        /// </summary>
        /// <value>The framework starting machine.</value>
        IVPFrameworkStartupMachine FrameworkStartupMachine { get; set; }
        /// <summary>
        /// Gets the global progress extension.
        /// </summary>
        /// <value>The global progress extension.</value>
        IVPProgressExtension GlobalProgressExtensionInstance { get; }

        /// <summary>
        /// Property to check whether the application is closing at the moment. Avoid crash issues.
        /// </summary>
        /// <value><c>true</c> if this instance is application closing; otherwise, <c>false</c>.</value>
        bool IsApplicationClosing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is diag object graph active.
        /// Tag to simulate the online diag object graph.
        /// </summary>
        /// <value><c>true</c> if this instance is diag object graph active; otherwise, <c>false</c>.</value>
        bool IsDiagObjectGraphActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is diag SCL debugger active.
        /// Tag to simulate the online diag scl debugger.
        /// </summary>
        /// <value><c>true</c> if this instance is diag SCL debugger active; otherwise, <c>false</c>.</value>
        bool IsDiagSclDebuggerActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is multi projekt import export active.
        /// Tag to activate multi projekt import export
        /// </summary>
        /// <value><c>true</c> if this instance is multi projekt import export active; otherwise, <c>false</c>.</value>
        bool IsMultiProjektExportActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is VBlock awl import export active.
        /// Tag to activate vblock awl import export
        /// </summary>
        /// <value><c>true</c> if this instance is vblock awl import export active; otherwise, <c>false</c>.</value>
        bool IsVBockAwlImportExportActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is showing extended test info active.
        /// </summary>
        /// <value><c>true</c> if this instance is showing extended test info active; otherwise, <c>false</c>.</value>
        bool IsShowingExtendedTestInfoActive { get; set; }

        /// <summary>
        /// Gets or sets the startup argument manager.
        /// </summary>
        /// <value>The startup argument manager.</value>
        IVPStartupArgumentManager StartupArgumentManager { get; set; }

        /// <summary>
        /// Gets or sets the log manager.
        /// </summary>
        /// <value>The log manager.</value>
        IVPLogManager LogManager { get; set; }

        /// <summary>
        /// Gets the model view manager.
        /// </summary>
        /// <value>The model view manager.</value>
        IVPModelViewManager ModelViewManager { get; set; }

        /// <summary>
        /// Gets the output manager.
        /// </summary>
        /// <value>The output manager.</value>
        IVPOutputManager OutputManager { get; set; }
        /// <summary>
        /// Holds the splash screen instance
        /// </summary>
        IVPSplashScreenInstance SplashScreenInstance { get; set; }

        /// <summary>
        /// Gets or sets the theme manager.
        /// Avoid using Application.Current.Resource in VariousProduct.Extensions, hold a instace of the current active Thememanager here for cross assembly access.
        /// </summary>
        /// <value>The theme manager.</value>
        IVPThemeManager ThemeManager { get; set; }

        /// <summary>
        /// Gets or sets the user management.
        /// </summary>
        /// <value>The user management.</value>
        IVPUserManagement UserManagement { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is notify project tree suspended.
        /// Scenario if no data manager singleton instance is available,load the project tree for suspezd and
        /// but the method could be called through different assemlies with security context
        /// or when a devs simply do not know about initialization.
        /// </summary>
        /// <value><c>true</c> if this instance is notify project tree suspended; otherwise, <c>false</c>.</value>
        bool IsNotifyProjectTreeSuspended { get; set; }

        /// <summary>
        /// Gets or sets the device tool data.
        /// </summary>
        /// <value>The device tool data.</value>
        IVPDeviceToolData DeviceToolData { get; set; }

        /// <summary>
        /// Gets or sets the S7 communication driver helper.
        /// </summary>
        /// <value>The S7 communication driver helper.</value>
        IVPS7ComDriverHelper S7ComDriverHelper { get; set; }

        /// <summary>
        /// Notifies the project tree manually to refresh.
        /// </summary>
        void NotifyProjectTree();


    }
}
