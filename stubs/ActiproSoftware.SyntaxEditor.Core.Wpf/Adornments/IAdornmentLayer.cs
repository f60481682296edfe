// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments {
	public interface IAdornmentLayer {
		IAdornment AddAdornment(UIElement visualElement, Point location, object tag);
		IAdornment AddAdornment(UIElement visualElement, Point location, object tag, TextSnapshotRange snapshotRange, TextRangeTrackingModes trackingModes);
		/// <summary>The adornments added with the tag.</summary>
		IList<IAdornment> FindAdornments(object tag);
		void RemoveAdornments(IEnumerable<IAdornment> adornments);
		void RemoveAllAdornments();
	}
}
