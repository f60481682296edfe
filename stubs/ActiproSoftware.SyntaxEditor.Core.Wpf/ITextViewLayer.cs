// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>A layer of the text area, placed among the others by its orderings.</summary>
	public interface ITextViewLayer : IOrderable {
		UIElement VisualElement { get; }
	}
}
