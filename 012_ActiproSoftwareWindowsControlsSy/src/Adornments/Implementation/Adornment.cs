using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation {
	/// <summary>
	/// Represents an adornment that is generically positioned but typically displacable from its manager desired position.
	/// </summary>
	internal class Adornment : IAdornment {

		/// <summary>
		/// Initializes a new instance of the <see cref="Adornment"/> class.
		/// </summary>
		/// <param name="visualElement">The <see cref="UIElement"/> containing the visual portion of the adornment.</param>
		/// <param name="tag">A user-defined object associated with the adornment.</param>
		/// <param name="snapshotRange">The <see cref="TextSnapshotRange"/> that the adornment is attached to; or <c>null</c> if free-floating.</param>
		/// <param name="trackingModes">The <see cref="TextRangeTrackingModes"/> for the <paramref name="snapshotRange"/>, if the <paramref name="snapshotRange"/> parameter is not <c>null</c>.</param>
		/// <param name="removedCallback">An <see cref="Action{IAdornment}"/> to invoke when the adornment is removed.</param>
		public Adornment(UIElement visualElement, object tag, TextSnapshotRange? snapshotRange, TextRangeTrackingModes? trackingModes, Action<IAdornment> removedCallback) {
			// Required because Location and Translate read Canvas properties from the element.
			if (visualElement == null) throw new ArgumentNullException("visualElement");

			this.VisualElement = visualElement;
			this.Tag = tag;
			this.SnapshotRange = snapshotRange;
			this.TrackingModes = trackingModes;
			this.RemovedCallback = removedCallback;
		}
		
		/// <summary>
		/// Translates the snapshot range to another snapshot, if there is one specified.
		/// </summary>
		/// <param name="snapshot">The new <see cref="ITextSnapshot"/> to track the current <see cref="Adornment.SnapshotRange"/> to.</param>
		internal void SetCurrentSnapshot(ITextSnapshot snapshot) {
			if (this.SnapshotRange.HasValue) {
				// A free-floating adornment has no range and is left alone. Missing modes default
				// to ExclusiveExclusive.
				this.SnapshotRange = this.SnapshotRange.Value.TranslateTo(snapshot, this.TrackingModes ?? TextRangeTrackingModes.ExclusiveExclusive);
			}
		}

		/// <summary>
		/// Gets or sets the logical position within the <help file="Actipro.SyntaxEditor.Wpf.chm" path="/devguide/104.htm">view coordinate space</help>.
		/// </summary>
		/// <value>The position value.</value>
		/// <remarks>
		/// The coordinates are relative to the top-left corner of the owning <see cref="AdornmentLayer.ClippingViewport"/>.
		/// </remarks>
		public Point Location {
			// An unset Canvas.Left or Canvas.Top reads as NaN, so either coordinate can be NaN.
			get { return new Point((double)this.VisualElement.GetValue(Canvas.LeftProperty), (double)this.VisualElement.GetValue(Canvas.TopProperty)); }
			set {
				if (this.VisualElement != null) {
					// Each axis is checked alone. For example, (5, NaN) sets only Left and leaves
					// Top as it was.
					if (!(double.IsNaN(value.X) || double.IsInfinity(value.X))) Canvas.SetLeft(this.VisualElement, value.X);
					if (!(double.IsNaN(value.Y) || double.IsInfinity(value.Y))) Canvas.SetTop(this.VisualElement, value.Y);
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="Action{IAdornment}"/> to invoke when the adornment is removed.
		/// </summary>
		/// <value>The callback.</value>
		public Action<IAdornment> RemovedCallback { get; private set; }

		/// <summary>
		/// Gets the <see cref="TextSnapshotRange"/> that the adornment is attached to; or <c>null</c> if free-floating.
		/// </summary>
		public TextSnapshotRange? SnapshotRange { get; private set; }

		/// <summary>
		/// Gets a user-defined object associated with the adornment.
		/// </summary>
		/// <value>The user-defined object value.</value>
		public object Tag { get; private set; }

		/// <summary>
		/// Gets the <see cref="TextRangeTrackingModes"/> for <see cref="SnapshotRange"/>, if it is not <c>null</c>.
		/// </summary>
		public TextRangeTrackingModes? TrackingModes { get; private set; }

		/// <summary>
		/// Translates the actual visual element using the specified delta values.
		/// </summary>
		/// <param name="deltaX">The delta x value.</param>
		/// <param name="deltaY">The delta y value.</param>
		public void Translate(double deltaX, double deltaY) {
			// A zero delta leaves that axis untouched, even when it is unset.
			if (deltaX != 0) {
				double left = (double)Canvas.GetLeft(this.VisualElement);
				// An unpositioned element counts as 0, so Translate(0, 10) on it sets Top to 10.
				if (double.IsNaN(left)) left = 0;
				Canvas.SetLeft(this.VisualElement, left + deltaX);
			}
			if (deltaY != 0) {
				double top = (double)Canvas.GetTop(this.VisualElement);
				if (double.IsNaN(top)) top = 0;
				Canvas.SetTop(this.VisualElement, top + deltaY);
			}
		}

		/// <summary>
		/// Gets the <see cref="UIElement"/> containing the visual portion of the adornment.
		/// </summary>
		/// <value>The visual element value.</value>
		public UIElement VisualElement { get; private set; }

	}
}
