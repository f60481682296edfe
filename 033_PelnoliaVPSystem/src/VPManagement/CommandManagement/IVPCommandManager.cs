namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Effects;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPPlugins;

    /// <summary>
    /// The command manger for command groups <see cref="IVPCommandGroup"/> and  <see cref="IVPCommand"/>.
    /// </summary>
    public interface IVPCommandManager
    {
        /// <summary>
        /// Occurs  when update command binding  is forced
        /// </summary>
        event EventHandler UpdateCommandBindingEvent;

        #region Public properties

        /// <summary>
        /// Gets or sets a optinal comand provider which can get the toplevel command executer by this provider.
        /// </summary>
        IVPCommandProvider CommandProvider { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is stoped
        /// 
        /// When in a container many items are added / removed this propertry should be set to true to avoid heavy judder of the main command menu
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is CommandNotification suspended; otherwise, <c>false</c>.
        /// </value>
        bool IsCommandNotificationSuspended { get; set; }

        /// <summary>
        /// Gets or sets the command groups.
        /// </summary>
        /// <value>
        /// The command groups.
        /// </value>
        VPCommandGroups CommandGroups { get; set; }

        /// <value> True when the CommandGroups has changed </value>
        bool HasCommandGroupsChanged { get; }

        /// <summary>
        /// The factory of the <see cref="IVPCommandManager"/>
        /// </summary>
        IVPCommandFactory Factory { get; }

        /// <summary>
        /// The command groups shown in the UI.
        /// </summary>
        IEnumerable<IVPCommandGroup> UiCommandGroups { get; }

        /// <summary>
        /// The model view manager
        /// </summary>
        IVPModelViewManager ModelViewManager { get; }

        /// <summary>
        /// The containing owner of the command manager
        /// </summary>
        IVPCommandManagerOwner Owner { get; }

        #endregion

        #region Public instance methods

        /// <summary>
        /// Appends the commands defined in the specified plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <returns> True when the commands are registered</returns>
        bool AppendCommands(VPPlugin plugin);

        /// <summary>
        /// Removes the commands defined in the specified plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <returns>True when the commands are unregistered</returns>
        bool RemoveCommands(VPPlugin plugin);

        /// <summary>
        /// Initializes the command manager with the specified owner.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns> True when the initialization has success</returns>
        bool Initialize(IVPCommandManagerOwner owner);

        /// <summary>
        /// Determines whether the command group <paramref name="commandGroup"/> is avialable
        /// </summary>
        /// <param name="commandGroup">The command group.</param>
        /// <returns> True when the command group available</returns>
        bool Exists(IVPCommandGroup commandGroup);

        /// <summary>
        /// Registers the <paramref name="cmdExecuter"/> to the command manager
        /// </summary>
        /// <param name="cmdExecuter">The command executer.</param>
        /// <param name="ownerWindowContext">The associate window context <see cref="System.Windows.Window"/></param>
        void RegisterCommands(IVPCommandExecuter cmdExecuter, UIElement ownerWindowContext = null);

        /// <summary>
        /// Unregister the command executer <paramref name="cmdExecuter"/>.
        /// </summary>
        /// <param name="cmdExecuter">The command executer.</param>
        void UnregisterCommands(IVPCommandExecuter cmdExecuter);

        /// <summary>
        /// Updates the command binding.
        /// </summary>
        /// <param name="ownerWindowContext">The associate window context <see cref="System.Windows.Window"/></param>
        void UpdateCommandBinding(UIElement ownerWindowContext = null);

        /// <summary>
        /// Gets the command group by <paramref name="tag"/> (type of command group)
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns><see cref="IVPCommand"/></returns>
        IVPCommandGroup GetCommandGroup(object tag);

        /// <summary>
        /// Gets the command with specified name <paramref name="cmdIdentifier"/>
        /// </summary>
        /// <param name="cmdIdentifier">The command identifier.</param>
        /// <returns><see cref="IVPCommand"/></returns>
        IVPCommand GetCommand(EVPSystemCommandIdentifier cmdIdentifier);

        /// <summary>
        /// Gets the executors.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IVPCommandExecuter> GetExecutors();

        /// <summary>
        /// Called when [active device changed].
        /// </summary>
        void OnActiveDeviceChanged();

        /// <summary>
        /// Appends a command <paramref name="cmd"/> to command manager
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns> True when the command are appended</returns>
        bool AppendCommand(IVPCommand cmd, int identifier);

        /// <summary>
        /// Determines whether this instance can execute the command <paramref name="commandName"/> with parameter <paramref name="commandParameter"/>
        /// </summary>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="commandParameter">The command parameter.</param>
        /// <returns> True when the command can execute</returns>
        bool CanExecuteCommand(IVPCommandExecuter commandExecutor, string commandName, object commandParameter = null);

        /// <summary>
        /// Executes the command <paramref name="commandName"/> with parameter <paramref name="commandParameter"/>
        /// </summary>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="commandParameter">The command parameter.</param>
        void ExecuteCommand(IVPCommandExecuter commandExecutor, string commandName, object commandParameter = null);

        /// <summary>
        /// Executes the print command.
        /// </summary>
        /// <param name="printObject">The print object.</param>
        void ExecutePrintCommand(IVPItem printObject);
        /// <summary>
        /// reportCmd takes one of the SVPCommandParameterConstants values.
        /// </summary>
        void ExecuteReportCommand(IVPItem printObject, string reportCmd);

        /// <summary>
        /// Checks the empty registered command <see cref="IVPCommandExecuter"/>.
        /// </summary>
        void CheckEmptyRegisteredCommands();

        /// <summary>
        /// Unregister a command from the associate UI <paramref name="ownerWindowContext"/>
        /// </summary>
        /// <param name="ownerWindowContext">The associate window context <see cref="System.Windows.Window"/></param>
        void UnregisterCommandBinding(UIElement ownerWindowContext = null);

        /// <summary>
        /// Updates the command binding of all floated windows.
        /// </summary>
        void UpdateCommandBindingOfFloatedWindows();

        /// <summary>
        /// Adds a floated window.
        /// </summary>
        /// <param name="ownerWindowContext">The ownerWindowContext <see cref="System.Windows.Window"/></param>
        void AddFloatedWindow(UIElement ownerWindowContext);

        /// <summary>
        /// Removes a floated window.
        /// </summary>
        /// <param name="ownerWindowContext">The ownerWindowContext <see cref="System.Windows.Window"/></param>
        void RemoveFloatedWindow(UIElement ownerWindowContext);

        /// <summary>
        /// Gets the floated windows.
        /// </summary>
        /// <returns> The floaded windows</returns>
        IEnumerable<UIElement> FloatedWindows { get; }

        /// <summary>
        /// Actualizes the active document window 
        /// </summary>
        /// <param name="documentWindow">The document window.</param>
        void ActualizeActiveDocumentWindow(UIElement documentWindow);

        /// <summary>
        /// Gets the active document window 
        /// </summary>
        /// <value> returns the active document window</value>
        UIElement ActiveDocumentWindow { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [ignore check empty registered commands].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ignore check empty registered commands]; otherwise, <c>false</c>.
        /// </value>
        bool IgnoreCheckEmptyRegisteredCommands
        {
            // When true, CheckEmptyRegisteredCommands is meant to be skipped.
            get;
            set;
        }

        /// <summary>
        /// Gets the main menu command groups.
        /// </summary>
        /// <value>
        /// The main menu command groups.
        /// </value>
        IEnumerable<IVPCommandGroup> MainMenuCommandGroups { get; }

        #endregion Public instance methods

        /// <summary>
        /// Applies the effect to all floated windows, as while a modal dialog is open.
        /// </summary>
        void FloatedWindowsApplyEffect(Effect modalDialogEffect);
    }
}
