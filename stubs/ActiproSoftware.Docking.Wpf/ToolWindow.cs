// Stand-in (ActiproSoftware Docking), written from its callers in this project:
// a tool window's content; closing it (IsOpen false) hides it. It stays where it is placed
// (docked): this stand-in does not float or auto-hide windows.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking {
	public class ToolWindow : ContentControl {
		public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(ToolWindow),
			new FrameworkPropertyMetadata(true, (d, e) => ((ToolWindow)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

		public static readonly DependencyProperty StateProperty = DependencyProperty.Register(nameof(State), typeof(DockingWindowState), typeof(ToolWindow), new FrameworkPropertyMetadata(DockingWindowState.Docked));

		public bool IsOpen {
			get => (bool)GetValue(IsOpenProperty);
			set => SetValue(IsOpenProperty, value);
		}

		public DockingWindowState State {
			get => (DockingWindowState)GetValue(StateProperty);
			set => SetValue(StateProperty, value);
		}
	}
}
