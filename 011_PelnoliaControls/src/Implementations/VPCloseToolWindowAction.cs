/*
 * An action run after a command that closes an Actipro docking ToolWindow, but only when the
 * window is not docked or IgnoreState is set.
 */
using System.Windows;

namespace Pelnolia.Controls.Implementations
{
    public class VPCloseToolWindowAction : VPCommandExecutedActionBase
    {
        public static readonly DependencyProperty ToolWindowProperty = DependencyProperty.Register(
            nameof(ToolWindow), typeof(ActiproSoftware.Windows.Controls.Docking.ToolWindow), typeof(VPCloseToolWindowAction), new PropertyMetadata(null));

        /// <summary>
        /// A plain CLR property, so it can be set in XAML but not bound; true closes even a docked
        /// window.
        /// </summary>
        public bool IgnoreState { get; set; }

        public ActiproSoftware.Windows.Controls.Docking.ToolWindow ToolWindow
        {
            get { return (ActiproSoftware.Windows.Controls.Docking.ToolWindow)GetValue(ToolWindowProperty); }
            set { SetValue(ToolWindowProperty, value); }
        }

        protected override void Execute(System.Windows.Input.ICommand executedCommand, object parameter)
        {
            // With no window bound there is nothing to close.
            if (ToolWindow == null) return;

            if (ToolWindow.State != ActiproSoftware.Windows.Controls.Docking.DockingWindowState.Docked
                || IgnoreState)
                ToolWindow.IsOpen = false;
        }
    }
}
