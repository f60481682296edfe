// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>A view's selection: from its start (anchor) to its end (caret), as a stream or as a block of columns.</summary>
	public interface IEditorViewSelection {
		SelectionModes Mode { get; }
		TextPosition StartPosition { get; set; }
		TextPosition EndPosition { get; set; }
		TextPosition FirstPosition { get; }
		TextPosition LastPosition { get; }
		int StartOffset { get; set; }
		int EndOffset { get; set; }
		int FirstOffset { get; }
		int LastOffset { get; }
		int Length { get; }
		bool IsZeroLength { get; }
		TextPositionRange PositionRange { get; }
		TextRange TextRange { get; }
		TextSnapshotRange SnapshotRange { get; }
		TextSnapshotOffset EndSnapshotOffset { get; }
		/// <summary>The x location the caret keeps when it moves up and down.</summary>
		double PreferredHorizontalLocation { get; }
		IEditorViewSelectionState CaptureState();
		IEditorViewSelectionState CaptureState(TextRangeTrackingModes trackingModes);
		/// <summary>The selected ranges: one for a stream, one a line for a block.</summary>
		TextRange[] GetTextRanges();
		void SelectRange(TextRange textRange);
		void SelectRange(TextPosition startPosition, TextPosition endPosition);
		void SelectRange(TextPositionRange positionRange, SelectionModes mode, bool scrollToCaret);
	}
}
