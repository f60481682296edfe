// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// a canvas that holds adornments at their locations, found again by their tags.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments {
	internal class AdornmentLayer : Canvas, IAdornmentLayer {
		private sealed class Item : IAdornment {
			public UIElement VisualElement { get; set; }
			public object Tag { get; set; }
			public TextSnapshotRange? SnapshotRange { get; set; }

			public void Translate(double deltaX, double deltaY) {
				double left = GetLeft(VisualElement), top = GetTop(VisualElement);
				SetLeft(VisualElement, (double.IsNaN(left) ? 0 : left) + deltaX);
				SetTop(VisualElement, (double.IsNaN(top) ? 0 : top) + deltaY);
			}
		}

		private readonly List<Item> items = new List<Item>();

		public IAdornment AddAdornment(UIElement visualElement, Point location, object tag) => Add(visualElement, location, tag, null);

		public IAdornment AddAdornment(UIElement visualElement, Point location, object tag, TextSnapshotRange snapshotRange, TextRangeTrackingModes trackingModes) =>
			Add(visualElement, location, tag, snapshotRange);

		private IAdornment Add(UIElement visualElement, Point location, object tag, TextSnapshotRange? snapshotRange) {
			var item = new Item { VisualElement = visualElement, Tag = tag, SnapshotRange = snapshotRange };
			SetLeft(visualElement, location.X);
			SetTop(visualElement, location.Y);
			Children.Add(visualElement);
			items.Add(item);
			return item;
		}

		public IList<IAdornment> FindAdornments(object tag) => items.Where(i => Equals(i.Tag, tag)).Cast<IAdornment>().ToList();

		public void RemoveAdornments(IEnumerable<IAdornment> adornments) {
			foreach (Item item in adornments.OfType<Item>().ToList()) {
				items.Remove(item);
				Children.Remove(item.VisualElement);
			}
		}

		public void RemoveAllAdornments() => RemoveAdornments(items);
	}
}
