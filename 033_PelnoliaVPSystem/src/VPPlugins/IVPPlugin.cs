using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using System.Reflection;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects;
using System.Windows.Controls.Primitives;
using System.Windows;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.OutputManagement;

namespace Pelnolia.VPSystem.VPPlugins
{
    /// <summary>
    /// Represents the interface for all plugins.
    /// </summary>
	public interface IVPPlugin
	{
        /// <summary>
        /// Gets the Expander additional xml container in which additional nodes can be assigned.
        /// </summary>
        /// <value>
        /// The additional xml container.
        /// </value>
        XElement XContainer { get; }

        /// <summary>
        /// Gets the list of configurations.
        /// </summary>
        /// <value>
        /// The expander configurations.
        /// </value>
        IList<IVPConfigurationNode> Configurations { get; }

        /// <summary>
        /// Gets the assembly file.
        /// </summary>
        /// <value>
        /// The assembly file.
        /// </value>
        Assembly AssemblyFile { get; set; }

        /// <summary>
        /// Gets the name of the assembly file.
        /// </summary>
        /// <value>
        /// The name of the assembly file.
        /// </value>
        string AssemblyFileName { get; set; }

        /// <summary>
        /// Gets or sets the item.
        /// </summary>
        /// <value>
        /// The item.
        /// </value>
        IVPItem Item { get; set; }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        IVPCommand Command { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        object Content { get; set; }

        /// <summary>
        /// Gets the command groups.
        /// </summary>
        /// <value>
        /// The command groups.
        /// </value>
        VPCommandGroups CommandGroups { get; set; }

        /// <summary>
	    /// Gets the catalog filter options.
	    /// </summary>
	    /// <value>
	    /// The catalog filter options.
	    /// </value>
	    VPCatalogFilterOptionContainer CatalogFilterOptions { get; }

        /// <summary>
        /// Gets or sets the actual zoom value.
        /// </summary>
        /// <value>
        /// The actual zoom value.
        /// </value>
        double ActualZoomValue { get; set; }

        /// <summary>
        /// Gets or sets the data context.
        /// </summary>
        /// <value>
        /// The data context.
        /// </value>
        object DataContext { get; set; }

        /// <summary>
        /// Registers the items for factories.
        /// </summary>
        void RegisterItemsForFactories();

        /// <summary>
        /// Initialize the plugin.
        /// </summary>
        /// <param name="item">The item to initialize.</param>
        /// <param name="cmd">The command.</param>
        void Initialize(IVPItem item, IVPCommand cmd);

        /// <summary>
        /// Executes the item action.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="cmd">The command.</param>
        /// <exception cref="System.Exception">
        /// </exception>
        void ExecuteItemAction(IVPItem item, IVPCommand cmd);

        /// <summary>
        /// Determines whether this instance [can execute item action] the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="cmd">The command.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute item action] the specified item; otherwise, <c>false</c>.
        /// </returns>
        bool CanExecuteItemAction(IVPItem item, IVPCommand cmd);

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        void InitializeCommands();

        /// <summary>
        /// Is Called if the Project-Context has been changed (due to activation of another ProjectNode)
        /// </summary>
        void OnChangeProjetContext();

        /// <summary>
        /// Is Called if the plugin gets closed.
        /// </summary>
        void OnClose();

        /// <summary>
        /// Gets the tool bar control.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>The custom toolbar control.</returns>
	    UIElement GetToolBarControl(IVPCommand command);

        /// <summary>
        /// Called to dispose
        /// </summary>
        void Dispose();

        /// <summary>
        /// Check any bool
        /// </summary>
        event VPObject.VPCheckBoolEventHandler CheckBool;
        
        /// <summary>
        /// Return checked bool
        /// </summary>
        bool OnCheckBool();

        /// <summary>
        /// Gets the output controller.
        /// </summary>
        /// <returns></returns>
	    IVPOutputController GetOutputController();

        /// <summary>
        /// 	Registers the output controller.
        /// </summary>
        void RegisterOutputController();

        /// <summary>
        /// Sets the visibility of view of the plugin.
        /// </summary>
        /// <param name="visibility">The visibility.</param>
	    void SetVisibilityOfView(Visibility visibility);

        /// <summary>
        /// Method in which all custom type controls are allowed to be added to the document status bar.
        /// </summary>
        /// <param name="statusBar">The status bar.</param>
        void InitializeDocumentStatusBar(StatusBar statusBar);

        /// <summary>
        /// Refreshes the texts the plugin shows after the user interface language changes.
        /// </summary>
        void UpdateLanguage();
	}


}
