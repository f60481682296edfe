// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting {
	/// <summary>The classification types of the editor's own display items, styled like text.</summary>
	public static class DisplayItemClassificationTypes {
		public static readonly IClassificationType CollapsibleRegion = new ClassificationType("CollapsibleRegion", "Collapsible Region");
		public static readonly IClassificationType OutliningMarginSquare = new ClassificationType("OutliningMarginSquare", "Outlining Square");
		public static readonly IClassificationType OutliningMarginVerticalRule = new ClassificationType("OutliningMarginVerticalRule", "Outlining Vertical Rule");
		public static readonly IClassificationType RevertedChangesMark = new ClassificationType("RevertedChangesMark", "Track Reverted Changes");
		public static readonly IClassificationType SavedChangesMark = new ClassificationType("SavedChangesMark", "Track Saved Changes");
		public static readonly IClassificationType UnsavedChangesMark = new ClassificationType("UnsavedChangesMark", "Track Unsaved Changes");
	}
}
