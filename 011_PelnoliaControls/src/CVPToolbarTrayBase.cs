/*
 * A toolbar tray that builds one toolbar per command group, with derived classes deciding through
 * the two abstract methods which groups qualify and which commands appear. AddToolbar turns the
 * filtered commands into buttons, controls supplied by the commands and separators. It tags the
 * toolbar with its group and subscribes to the group's change notifications so SetVisibility can
 * show or collapse that toolbar later. TestTagOfAllBars removes toolbars whose group the command
 * manager no longer knows. Styles and the background are read from application resources once, in
 * the constructor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.Controls.Implementations;
using System;
using System.Linq;

namespace Pelnolia.Controls
{
    /// <seealso cref="System.Windows.Controls.ToolBarTray" />
    public abstract partial class CVPToolbarTrayBase : ToolBarTray
    {
        public abstract bool CheckVisibleCondition(IVPCommandGroup commandGroup);

        public abstract IEnumerable<IVPCommand> FilterCommandGroup(IVPCommandGroup group);

        /// <summary>
        /// Gets or sets the toolbarStyle.
        /// </summary>
        /// <value>
        /// The toolbarStyle.
        /// </value>
        public Style ToolBarStyle { get; set; }
        private Style ToolbarButtonStyle { get; set; }

        protected CVPToolbarTrayBase()
        {
            // Application resources are skipped in the designer, so the style properties stay null
            // and the toolbar and button styles are not applied.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                object resource = Application.Current.TryFindResource("GeneralToolBarStyle");
                if (resource != null)
                {
                    ToolBarStyle = (Style)resource;
                }
                resource = Application.Current.TryFindResource("Pelnolia.PageBackgroundBrush");
                if (resource != null)
                {
                    Background = (Brush)resource;
                }

                resource = Application.Current.TryFindResource("CommandRibbonButtonStyle");
                if (resource != null)
                {
                    ToolbarButtonStyle = (Style)resource;
                }
            }
        }
        /// <summary>
        /// Sets the visibility.
        /// </summary>
        /// <param name="commandGroup">The commandGroup.</param>
        public void SetVisibility(IVPCommandGroup commandGroup)
        {
            if (commandGroup == null)
            {
                return;
            }
            // Groups that fail the derived visibility condition leave their toolbar as it is.
            if (CheckVisibleCondition(commandGroup))
            {
                // Invoke runs synchronously on the tray's UI thread, so notifications raised on
                // another thread can still change the toolbars.
                Dispatcher.Invoke(delegate
                {
                    foreach (ToolBar toolbar in ToolBars)
                    {
                        if (commandGroup.Equals(toolbar.Tag))
                        {
                            toolbar.Visibility = commandGroup.UiStates.IsVisible
                                ? Visibility.Visible
                                : Visibility.Collapsed;
                            // Only the first toolbar tagged with the group is updated.
                            return;
                        }
                    }
                });
            }
        }

        public bool HasToolbars
        {
            get { return ToolBars.Count > 0; }
        }

        public void TestTagOfAllBars()
        {
            for (int index = 0; index < ToolBars.Count; index++)
            {
                ToolBar toolBar = ToolBars[index];
                if (toolBar.Tag != null)
                {
                    if (!VPBindingManager.Instance.ModelViewManager.CommandManager.Exists((IVPCommandGroup) toolBar.Tag))
                    {
                        ToolBars.Remove(toolBar);
                        // Removing a toolbar shifts the later ones down, so the scan restarts: -1
                        // becomes 0 after the loop increment.
                        index = -1;
                    }
                }
            }
        }

        public void AddToolbar(IVPCommandGroup commandGrp)
        {
            // The lookup compares the Tag by reference, so a group that is already shown is not
            // added a second time.
            if (ExistsToolbar(commandGrp))
            {
                return;
            }
            if (!CheckVisibleCondition(commandGrp))
            {
                return;
            }
            if (!commandGrp.Commands.Any())
            {
                return;
            }
            var newToolBar = new ToolBar {Tag = commandGrp, BandIndex = ToolBars.Count - 1};
            if (ToolBarStyle != null)
            {
                newToolBar.Style = ToolBarStyle;
            }
            foreach (IVPCommand command in FilterCommandGroup(commandGrp))
            {
                if (command != null)
                {
                    UIElement element;
                    if (command is IVPUserControlCommand)
                    {
                        element = (command as IVPUserControlCommand).ToolbarControl;
                    }
                    else if (command is VPCommandSeparator)
                    {
                        // A separator is never placed first or directly after another separator;
                        // for example, commands A, sep, sep, B give A, separator, B.
                        if (newToolBar.Items.Count == 0 || newToolBar.Items[newToolBar.Items.Count - 1] is Separator)
                        {
                            continue;
                        }
                        element = new Separator();
                    }
                    else
                    {
                        var newButton = new CVPRibbonButton {DataContext = command};
                        if (ToolbarButtonStyle != null)
                        {
                            newButton.Style = ToolbarButtonStyle;
                        }
                        element = newButton;
                    }
                    // A user control command whose ToolbarControl is null adds nothing.
                    if (element != null)
                    {
                        newToolBar.Items.Add(element);
                    }
                }
            }
            // A group whose commands were all filtered out, or were all separators, gets no
            // toolbar and no subscription.
            if (newToolBar.Items.Count == 0)
            {
                return;
            }
            // A trailing separator is trimmed, so together with the leading check each separator
            // sits between two items.
            if (newToolBar.Items[newToolBar.Items.Count - 1] is Separator)
            {
                newToolBar.Items.RemoveAt(newToolBar.Items.Count - 1);
            }
            // Subscribing before the toolbar is added lets later group changes reach
            // SetVisibility, and the direct call then applies the group's current state.
            commandGrp.PropertyChanged += OnCommandGrpPropertyChanged;
            ToolBars.Add(newToolBar);
            SetVisibility(commandGrp);
        }

        /// <summary>
        /// A change of a group shown in this tray may change its visibility, so the toolbar of the
        /// group is shown or collapsed again.
        /// </summary>
        private void OnCommandGrpPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetVisibility(sender as IVPCommandGroup);
        }

        private bool ExistsToolbar(IVPCommandGroup commandGrp)
        {
            return (from toolBar in ToolBars where (toolBar.Tag == commandGrp) select toolBar).FirstOrDefault() != null;
        }
    }
}
