using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPPlugins;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPObjects;
using System.Windows;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Contract for the plugin and open tool registry. LoadPlugins raises LoadingPluginsStarted
    /// first, then PluginLoaded per plugin, then LoadingPluginsCompleted.
    /// GetCurrentActiveApplications returns a copy that callers must not modify.
    /// </summary>
    public interface IVPApplicationManager
    {
        /// <summary>
        /// Occurs when [plugin loaded].
        /// </summary>
        event EventHandler<VPPluginLoadedEventArgs> PluginLoaded;

        /// <summary>
        /// Occurs if the loading function begins.
        /// </summary>
        event Action LoadingPluginsStarted;

        /// <summary>
        /// Occurs if the loading function ends.
        /// </summary>
        event Action LoadingPluginsCompleted;


        /// <summary>
        /// Occurs when [active plugin changed] property access is cascaded inside the command manager.
        /// </summary>
        event EventHandler<VPValueChangedEventArgs<IVPPlugin>> ActivePluginChanged;

        /// <summary>
        /// Gets the plugins.
        /// </summary>
        /// <value>The plugins.</value>
        Collection<VPPlugin> Plugins { get; }

        /// <summary>
        /// Gets or sets the active plugin.
        /// Scenario you need the active plugin action
        /// -> PropertyChange became cascaded in VPCommandRelys via RegisterCurrentPluginConsistency(IVPCommandManager commandManager)
        /// -> register it for you
        /// </summary>
        /// <value>The active plugin.</value>
        IVPPlugin CurrentActivePlugin { get; set; }
        /// <summary>
        /// Gets the applications.
        /// </summary>
        /// <value>The applications.</value>
        IEnumerable<VPApplication> Applications { get; }
        /// <summary>
        /// Loads the plugins.
        /// </summary>
        void LoadPlugins();

        /// <summary>
        /// Registers a click action when an item in the selected item source is clicked
        /// </summary>
        /// <param name="item"></param>
        void OnItemAction(IVPItem item);

        /// <summary>
        /// Determines whether this instance [can execute item action] the specified item.
        /// Cascade CanExecute into loaded applicaitons
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="cmd">The command.</param>
        /// <returns><c>true</c> if this instance [can execute item action] the specified item; otherwise, <c>false</c>.</returns>
        bool CanExecuteItemAction(IVPItem item, IVPCommand cmd);
        /// <summary>
        /// Registers a click action when an item in the selected item source is clicked
        /// </summary>
        /// <param name="item"></param>
        void OnItemAction(IVPItem item, IVPCommand cmd);

        /// <summary>
        /// Handles the action when the project context has changed
        /// </summary>
        void OnChangeProjectContext();

        /// <summary>
        /// Gets the tool bar control from plugin.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>UIElement.</returns>
        System.Windows.UIElement GetToolBarControlFromPlugin(IVPCommand command);

        /// <summary>
        /// Closes all applications which have the corresponding item in actions register
        /// </summary>
        /// <param name="item">The item.</param>
        void CloseAllApplications(IVPItem item);

        /// <summary>
        /// Closes every application from same type on IVPItem tool asociation
        /// </summary>
        /// <param name="item">IVPItem which tool to close</param>
        void CloseApplications(IVPItem item);

        /// <summary>
        /// Finds a tool that is current open by IVPItem
        /// </summary>
        /// <param name="item">The reference to the item in open document</param>
        /// <returns>VPApplication or null</returns>
        VPApplication FindTool(IVPItem item);

        /// <summary>
        /// Gets the collection of shown applications.
        /// If the application is already closed (e.g. savely-dialog canceled), then the app is removed from this Collection.
        /// The called method gets a copy from the list, so the calling method must not modify the collection.
        /// </summary>
        IEnumerable<VPApplication> GetCurrentActiveApplications();
    }
}
