// Stand-in (ActiproSoftware shared library), written from its callers in this project.
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Media {
	public static class VisualTreeHelperExtended {
		/// <summary>The first element below the given one, depth first, that can take the focus.</summary>
		public static UIElement GetFirstFocusableDescendant(DependencyObject parent) {
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++) {
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				if (child is UIElement element && element.Focusable && element.IsVisible && element.IsEnabled) return element;
				UIElement found = GetFirstFocusableDescendant(child);
				if (found != null) return found;
			}
			return null;
		}
	}
}
