// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments {
	/// <summary>An element drawn over or under the text, in an adornment layer.</summary>
	public interface IAdornment {
		UIElement VisualElement { get; }
		object Tag { get; }
		void Translate(double deltaX, double deltaY);
	}
}
