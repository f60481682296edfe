// Stand-in (ActiproSoftware shared library), written from its callers in this project:
// small WPF helpers.
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ActiproSoftware.Compatibility {
	public static class CompatibilityHelper {
		/// <summary>The system's double-click time in milliseconds.</summary>
		public static int MouseDoubleClickTime => System.Windows.Forms.SystemInformation.DoubleClickTime;

		/// <summary>Runs the action at once on the object's thread, else queues it there.</summary>
		public static void CheckAccessAndBeginInvoke<T>(DispatcherObject obj, Action<T> action, T arg) {
			if (obj == null || obj.CheckAccess()) action(arg);
			else obj.Dispatcher.BeginInvoke(action, arg);
		}

		public static Binding CreateBinding(object source, string path, BindingMode mode, IValueConverter converter) =>
			new Binding(path) { Source = source, Mode = mode, Converter = converter };

		public static SolidColorBrush CreateSolidColorBrush(Color color) {
			var brush = new SolidColorBrush(color);
			brush.Freeze();
			return brush;
		}

		public static bool IsLowSurrogate(char character) => char.IsLowSurrogate(character);

		public static void SetCursor(FrameworkElement element, Cursor cursor) => element.Cursor = cursor;

		public static GeneralTransform TransformToDescendant(Visual ancestor, Visual descendant) => ancestor.TransformToDescendant(descendant);
	}
}
