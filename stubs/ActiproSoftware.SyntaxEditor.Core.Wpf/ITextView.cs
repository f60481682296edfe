// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>A view that shows the text of an editor's document.</summary>
	public interface ITextView {
		SyntaxEditor SyntaxEditor { get; }
		ITextSnapshot CurrentSnapshot { get; }
		ICollapsedRegionManager CollapsedRegionManager { get; }
		IHighlightingStyleRegistry HighlightingStyleRegistry { get; }
		PropertyDictionary Properties { get; }
		/// <summary>The text area's visible part, in the view's coordinates.</summary>
		Rect TextAreaViewportBounds { get; }
		ITextViewLineCollection VisibleViewLines { get; }
		event EventHandler MarginsDestroyed;
		event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;
		ITagAggregator<T> CreateTagAggregator<T>() where T : ITag;
		/// <summary>The layer of the given definition, made on first use.</summary>
		IAdornmentLayer GetAdornmentLayer(IOrderable layerDefinition);
		TextPosition OffsetToPosition(int offset);
		int PositionToOffset(TextPosition position);
		Rect TransformToTextArea(Rect bounds);
		Rect TransformFromTextArea(Rect bounds);
	}
}
