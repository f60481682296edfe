using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPPlugins;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Threading;
using Pelnolia.VPSystem.VPManagement.ToolJunction;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Schnittstellendefinition zum Hauptfenster
    /// </summary>
    public interface IVPModelViewOwner : INotifyPropertyChanged, IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IDisposable
    {
        /// <summary>
        /// Ereignis Änderung Projektinhalt
        /// </summary>
        event EventHandler ProjectContentChange;

        /// <summary>
        /// Statusmeldungen
        /// </summary>
        VPProjectStatusMessage StatusMessage { get; set; }

        /// <summary>
        /// Oberflächencontainer
        /// </summary>
        Panel MainUiContainer { get; }

        /// <summary>
        /// Eigentümerfenster
        /// </summary>
        Window OwnerWindow { get; }

        /// <summary>
        /// Liefert den Thread Stack der Hauptoberfläche
        /// </summary>
        SynchronizationContext MainThreadContext { get; }

        /// <summary>
        /// Status bar part of the main window. Its RefreshStatusMessage switches the shown status
        /// message between flashing and normal display, so call it after changing StatusMessage.
        /// </summary>
        IVPStatusBarExtension StatusBarExtension { get; }

        /// <summary>
        /// Befehle für die Bindung an die Oberfläche
        /// </summary>
        ObservableCollection<IVPCommand> BindingCommands { get; }

        /// <summary>
        /// Meldet die Änderung einer Eigenschaft.
        /// </summary>
        /// <param name="propertyName">Name der Eigenschaft.</param>
        void OnPropertyChanged(string propertyName);

        /// <summary>
        /// Schließt die Anwendung.
        /// </summary>
        void CloseApplication();

        /// <summary>
        /// Prüft, ob dieses Fenster vorne ist.
        /// </summary>
        /// <param name="window">UI Fenster der Oberfläche.</param>
        /// <returns>True, wenn das Fenster vorne ist, ansonsten false.</returns>
        bool IsApplicationActiv(object window);

        /// <summary>
        /// Eigene Schnittstelle, um Modal Dialoge anzuzeigen.
        /// </summary>
        /// <param name="dlg">Eigenes UserControl, muss IDialogTemplate implementieren.</param>
        /// <param name="caption">The caption.</param>
        void ShowModalDialog(System.Windows.UIElement dlg, string caption = null);

        /// <summary>
        /// Removes the visual child. 
        /// Fix for bug 664848: Hide popup AND call RenderClosed() when closed.
        /// </summary>
        /// <param name="dlg">The DLG.</param>
        void RemoveVisualChild(System.Windows.UIElement dlg);

        /// <summary>
        /// Shows the application into the workarea
        /// </summary>
        /// <param name="mainModul">The Main Module.</param>
        /// <param name="application">The Application.</param>
        /// <param name="contentControl">User control usually an eclipse docksite.</param>
        /// <returns>success</returns>
        object ShowApplication(IVPItem mainModul, VPApplication application, object contentControl);

        /// <summary>
        /// Is Application Activate
        /// </summary>
        /// <param name="newApplication">New Application.</param>
        void OnChangeActiveApplication(VPApplication newApplication);

        /// <summary>
        /// Close Document, If not Active and no Changes
        /// </summary>
        /// <param name="item">Tree Item.</param>
        void CloseDocument(IVPItem item);

        /// <summary>
        /// Close Main Document Properties.
        /// </summary>
        /// <param name="item">Tree Item.</param>
        void CloseMainDocument(IVPItem item);

        /// <summary>
        /// Call Back Select Application
        /// </summary>
        /// <param name="contentPane">Content in Document Pane.</param>
        void SelectApplication(object contentPane);

        /// <summary>
        /// Has the IVPModelViewOwner his own UserManagement
        /// </summary>
        bool IsUsermanagementInitialize { get; set; }

        /// <summary>
        /// Initialize the user management
        /// </summary>
        void InitializeUserManagement();

        /// <summary>
        /// Unregister all frameworkcommands.
        /// </summary>
        void UnregisterFrameworkCommands();

        /// <summary>
        /// Applies the given WPF effect to the main user interface.
        /// </summary>
        void ApplyEffect(Effect effect);

        /// <summary>
        /// Sets the visibility of the quick command shown for the given control. The control is
        /// typed as object, so any UI element can be passed without a WPF reference at the call
        /// site.
        /// </summary>
        void ApplicationQuickCommandSetVisibility(object control, Visibility state);

        /// <summary>
        /// Group overload of the quick command visibility. No state is passed, so the visibility
        /// has to come from the command group itself.
        /// </summary>
        void ApplicationQuickCommandSetVisibility(IVPCommandGroup commandGroup);

        /// <summary>
        /// Refreshes the title of the UI with updated localized resources.
        /// </summary>
        void RefreshUiTitle();

        /// <summary>
        /// Syncs the content of the statusbar extension when emitted from a floating WPF dockhost.
        /// </summary>
        /// <param name="dockSiteWindowsDraggedName">Host window name reference.</param>
        /// <param name="dockSite">StatusMessage content</param>
        void FloatingDockHostStatusSync(string dockSiteWindowsDraggedName, object dockSite);
    }
}
