// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins {
	/// <summary>A margin beside an editor view's text area, placed among the others by its orderings.</summary>
	public interface IEditorViewMargin : IOrderable {
		EditorViewMarginPlacement Placement { get; }
		FrameworkElement VisualElement { get; }
	}
}
