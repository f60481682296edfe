// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// a range of an editor's document for UI automation, moved by characters, words, lines or
// the whole document. The editor draws no text here, so the range has no bounding boxes.
using System;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ITextRangeProvider = System.Windows.Automation.Provider.ITextRangeProvider;
using TextRange = ActiproSoftware.Text.TextRange;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
	public class TextRangeProvider : ITextRangeProvider {
		private readonly SyntaxEditor editor;
		private int start, end;

		public TextRangeProvider(SyntaxEditor editor, TextRange textRange) {
			this.editor = editor ?? throw new ArgumentNullException(nameof(editor));
			start = textRange.FirstOffset;
			end = textRange.LastOffset;
		}

		private ITextSnapshot Snapshot => editor.Document.CurrentSnapshot;

		/// <summary>The next (or previous) boundary of the unit from the offset.</summary>
		private int Boundary(int offset, TextUnit unit, bool forward) {
			ITextSnapshot snapshot = Snapshot;
			switch (unit) {
				case TextUnit.Character:
					return Math.Max(0, Math.Min(snapshot.Length, offset + (forward ? 1 : -1)));
				case TextUnit.Word:
					var finder = new DefaultWordBreakFinder();
					var snapshotOffset = new TextSnapshotOffset(snapshot, offset);
					return forward ? finder.FindNextWordStart(snapshotOffset) : finder.FindPreviousWordStart(snapshotOffset);
				case TextUnit.Line:
				case TextUnit.Paragraph:
					int line = snapshot.Lines.IndexOf(offset);
					if (forward) return line + 1 < snapshot.Lines.Count ? snapshot.Lines[line + 1].StartOffset : snapshot.Length;
					return offset > snapshot.Lines[line].StartOffset || line == 0 ? snapshot.Lines[line].StartOffset : snapshot.Lines[line - 1].StartOffset;
				default:
					return forward ? snapshot.Length : 0;
			}
		}

		private int Move(ref int offset, TextUnit unit, int count) {
			int moved = 0;
			while (moved != count) {
				int next = Boundary(offset, unit, count > 0);
				if (next == offset) break;
				offset = next;
				moved += Math.Sign(count);
			}
			return moved;
		}

		public ITextRangeProvider Clone() => new TextRangeProvider(editor, new TextRange(start, end));
		public bool Compare(ITextRangeProvider range) => range is TextRangeProvider other && other.start == start && other.end == end;

		public int CompareEndpoints(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint) {
			var target = (TextRangeProvider)targetRange;
			return (endpoint == TextPatternRangeEndpoint.Start ? start : end).CompareTo(targetEndpoint == TextPatternRangeEndpoint.Start ? target.start : target.end);
		}

		public void ExpandToEnclosingUnit(TextUnit unit) {
			if (unit == TextUnit.Character) {
				end = Math.Min(Snapshot.Length, start + 1);
				return;
			}
			int newStart = start < Snapshot.Length ? Boundary(start + 1, unit, false) : Boundary(start, unit, false);
			end = Math.Max(end == start ? start : end, Boundary(newStart, unit, true));
			start = newStart;
		}

		public ITextRangeProvider FindAttribute(int attribute, object value, bool backward) => null;

		public ITextRangeProvider FindText(string text, bool backward, bool ignoreCase) {
			string range = Snapshot.GetSubstring(new TextRange(start, end));
			StringComparison comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
			int index = backward ? range.LastIndexOf(text, comparison) : range.IndexOf(text, comparison);
			return index < 0 ? null : new TextRangeProvider(editor, TextRange.FromSpan(start + index, text.Length));
		}

		public object GetAttributeValue(int attribute) => AutomationElementIdentifiers.NotSupported;
		public double[] GetBoundingRectangles() => new double[0];
		public IRawElementProviderSimple[] GetChildren() => new IRawElementProviderSimple[0];
		/// <summary>
		/// This stub returns null. A text range provider normally returns the automation element
		/// that holds its text, here the editor's.
		/// </summary>
		public IRawElementProviderSimple GetEnclosingElement() => null;

		public string GetText(int maxLength) {
			string text = Snapshot.GetSubstring(new TextRange(start, end));
			return maxLength >= 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		public int Move(TextUnit unit, int count) {
			bool degenerate = start == end;
			int moved = Move(ref start, unit, count);
			end = start;
			if (!degenerate) ExpandToEnclosingUnit(unit);
			return moved;
		}

		public int MoveEndpointByUnit(TextPatternRangeEndpoint endpoint, TextUnit unit, int count) {
			int moved = endpoint == TextPatternRangeEndpoint.Start ? Move(ref start, unit, count) : Move(ref end, unit, count);
			if (start > end) { if (endpoint == TextPatternRangeEndpoint.Start) end = start; else start = end; }
			return moved;
		}

		public void MoveEndpointByRange(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint) {
			var target = (TextRangeProvider)targetRange;
			int offset = targetEndpoint == TextPatternRangeEndpoint.Start ? target.start : target.end;
			if (endpoint == TextPatternRangeEndpoint.Start) { start = offset; end = Math.Max(end, start); }
			else { end = offset; start = Math.Min(start, end); }
		}

		public void Select() => editor.ActiveView.Selection.SelectRange(new TextRange(start, end));
		public void AddToSelection() => throw new InvalidOperationException("The editor has one selection only.");
		public void RemoveFromSelection() => throw new InvalidOperationException("The editor has one selection only.");
		public void ScrollIntoView(bool alignToTop) => ((EditorView)editor.ActiveView).SetFirstVisiblePosition(Snapshot.OffsetToPosition(alignToTop ? start : end), 0);
	}
}
