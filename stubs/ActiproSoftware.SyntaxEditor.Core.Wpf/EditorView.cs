// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// a view of the editor's document that draws nothing. Each document line is one view line
// (no word wrap); lines, columns and locations follow from the document, the tab size and
// the editor's font. It keeps the selection and moves it along with the document's changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Searching;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public class EditorView : Control, IEditorView, ICaret, IEditorViewScroller, IEditorViewPositionFinder, IEditorViewSearcher {
		private readonly Dictionary<string, AdornmentLayer> adornmentLayers = new Dictionary<string, AdornmentLayer>();
		private readonly EditorViewSelection selection;
		private TextPosition firstVisiblePosition = TextPosition.Zero;

		public EditorView(SyntaxEditor syntaxEditor, EditorViewPlacement placement) {
			SyntaxEditor = syntaxEditor;
			Placement = placement;
			selection = new EditorViewSelection(this);
			CollapsedRegionManager = new CollapsedRegionManager(this);
		}

		public SyntaxEditor SyntaxEditor { get; }
		public EditorViewPlacement Placement { get; }
		public ITextSnapshot CurrentSnapshot => SyntaxEditor.Document.CurrentSnapshot;
		public ICollapsedRegionManager CollapsedRegionManager { get; }
		public IHighlightingStyleRegistry HighlightingStyleRegistry => SyntaxEditor.HighlightingStyleRegistry;
		public PropertyDictionary Properties { get; } = new PropertyDictionary();
		public IEditorViewSelection Selection => selection;
		public IEditorViewLine CurrentViewLine => GetViewLine(selection.EndPosition);
		public IEditorViewPositionFinder PositionFinder => this;
		public IEditorViewScroller Scroller => this;
		public IEditorViewSearcher Searcher => this;
		public FrameworkElement VisualElement => this;
		public Rect TextAreaViewportBounds => new Rect(0, 0, ActualWidth, ActualHeight);
		/// <summary>
		/// Always false in this stub, while SyntaxEditor reports true while a touch gesture is
		/// selecting text.
		/// </summary>
		public bool IsTouchSelecting => false;
		public int FirstVisibleX { get; set; }
		public double FirstVisiblePositionPixelDelta { get; private set; }

		public TextPosition FirstVisiblePosition {
			get => firstVisiblePosition;
			set => SetFirstVisiblePosition(value, 0);
		}

		public string SelectedText => string.Join(Environment.NewLine, selection.GetTextRanges().Select(r => CurrentSnapshot.GetSubstring(r, LineTerminator.NewLine)));

		public event EventHandler MarginsDestroyed;
		public event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;

		public void SetFirstVisiblePosition(TextPosition position, double pixelDelta) {
			int line = Math.Max(0, Math.Min(CurrentSnapshot.Lines.Count - 1, position.Line));
			firstVisiblePosition = new TextPosition(line, 0);
			FirstVisiblePositionPixelDelta = Math.Max(0, pixelDelta);
			OnLayout();
		}

		private void OnLayout() {
			IList<ITextViewLine> lines = VisibleViewLines.Cast<ITextViewLine>().ToList();
			TextAreaLayout?.Invoke(this, new TextViewTextAreaLayoutEventArgs(lines, new ITextViewLine[0], new ITextViewLine[0]));
		}

		internal void OnDocumentChanged() {
			selection.Reset();
			SetFirstVisiblePosition(TextPosition.Zero, 0);
		}

		internal void OnDocumentTextChanged(TextSnapshotChangedEventArgs e) {
			selection.OnDocumentTextChanged(e);
			if ((e.TextChange?.Type == TextChangeTypes.Undo || e.TextChange?.Type == TextChangeTypes.Redo)
				&& e.NewSnapshot.Document.UndoHistory is UndoHistory history && history.LastSelectionPositionRange.HasValue)
				selection.SelectRange(history.LastSelectionPositionRange.Value.StartPosition, history.LastSelectionPositionRange.Value.EndPosition);
			SetFirstVisiblePosition(firstVisiblePosition, FirstVisiblePositionPixelDelta);
		}

		// ---- Positions and lines ----

		public TextPosition OffsetToPosition(int offset) => CurrentSnapshot.OffsetToPosition(offset);
		public int PositionToOffset(TextPosition position) => CurrentSnapshot.PositionToOffset(position);
		/// <summary>
		/// In this stub both transforms hand the bounds back unchanged, because it has no margins.
		/// SyntaxEditor shifts them by where the text area sits in the view.
		/// </summary>
		public Rect TransformToTextArea(Rect bounds) => bounds;
		public Rect TransformFromTextArea(Rect bounds) => bounds;

		public IEditorViewLine GetViewLine(int offset) => new ViewLine(this, CurrentSnapshot.Lines.IndexOf(Math.Max(0, Math.Min(CurrentSnapshot.Length, offset))));
		public IEditorViewLine GetViewLine(TextPosition position) => new ViewLine(this, Math.Max(0, Math.Min(CurrentSnapshot.Lines.Count - 1, position.Line)));

		public IEditorViewLine GetViewLine(IEditorViewLine viewLine, int lineDelta) {
			int line = viewLine.StartPosition.Line + lineDelta;
			return line >= 0 && line < CurrentSnapshot.Lines.Count ? new ViewLine(this, line) : null;
		}

		/// <summary>The lines from the first visible one that fit in the view's height.</summary>
		public IEditorViewLineCollection VisibleViewLines {
			get {
				var lines = new ViewLineCollection();
				double height = ActualHeight;
				for (int line = firstVisiblePosition.Line; line < CurrentSnapshot.Lines.Count; line++) {
					var viewLine = new ViewLine(this, line);
					if (viewLine.Bounds.Top >= height) break;
					lines.Add(viewLine);
				}
				return lines;
			}
		}

		ITextViewLineCollection ITextView.VisibleViewLines => VisibleViewLines as ViewLineCollection;

		public bool IsVirtualLine(int line) => line < 0 || line >= CurrentSnapshot.Lines.Count;

		public bool IsVirtualCharacter(TextPosition position, bool lineTerminatorsAreVirtual) =>
			IsVirtualLine(position.Line) || GetViewLine(position).IsVirtualCharacter(position.Character, lineTerminatorsAreVirtual);

		public int GetCharacterColumn(int offset) {
			ITextSnapshotLine line = CurrentSnapshot.Lines[CurrentSnapshot.Lines.IndexOf(offset)];
			return ViewLine.Column(line.Text, offset - line.StartOffset, SyntaxEditor.Document.TabSize);
		}

		public int GetCharacterColumn(TextPosition position) {
			ITextSnapshotLine line = CurrentSnapshot.Lines[Math.Max(0, Math.Min(CurrentSnapshot.Lines.Count - 1, position.Line))];
			return ViewLine.Column(line.Text, position.Character, SyntaxEditor.Document.TabSize);
		}

		public string GetVirtualCharacterFillString(TextPosition position, bool lineTerminatorsAreVirtual) {
			if (IsVirtualLine(position.Line)) return string.Empty;
			int missing = position.Character - CurrentSnapshot.Lines[position.Line].Length;
			return missing > 0 ? new string(' ', missing) : string.Empty;
		}

		public TextPosition LocationToPosition(Point location, LocationToPositionAlgorithm algorithm) {
			int line = firstVisiblePosition.Line + (int)Math.Floor((location.Y + FirstVisiblePositionPixelDelta) / Math.Max(1, SyntaxEditor.LineHeight));
			return GetViewLine(new TextPosition(line, 0)).LocationToPosition(location.X, algorithm);
		}

		internal IHitTestResult HitTest(Point location) {
			TextPosition position = LocationToPosition(location, LocationToPositionAlgorithm.BestFit);
			return new HitTestResult(this, GetViewLine(position), position);
		}

		// ---- Editing ----

		public int FindNextWordStart() => WordBreakFinder.FindNextWordStart(selection.EndSnapshotOffset);
		public int FindPreviousWordStart() => WordBreakFinder.FindPreviousWordStart(selection.EndSnapshotOffset);
		private IWordBreakFinder WordBreakFinder => SyntaxEditor.Document.Language.GetWordBreakFinder() ?? new DefaultWordBreakFinder();

		public bool DeleteSelectedText(ITextChangeType type, ITextChangeOptions options) => ReplaceSelectedText(type, null, options);

		/// <summary>Puts the text in place of each selected range (of each line, for a block); the caret goes after the text.</summary>
		public bool ReplaceSelectedText(ITextChangeType type, string text, ITextChangeOptions options) {
			ITextSnapshot snapshot = CurrentSnapshot;
			var viewOptions = options as EditorViewTextChangeOptions;
			TextRange[] ranges = selection.GetTextRanges();
			if (selection.Mode == SelectionModes.Block && viewOptions?.BlockEditRangeAdjustFunc != null)
				ranges = ranges.Select(r => Adjust(r, viewOptions.BlockEditRangeAdjustFunc)).ToArray();
			string fill = (viewOptions == null || viewOptions.VirtualCharacterFill) && selection.IsZeroLength ? GetVirtualCharacterFillString(selection.EndPosition, false) : string.Empty;
			ITextChange change = snapshot.CreateTextChange(type, options);
			foreach (TextRange range in ranges)
				if (!range.IsZeroLength || !string.IsNullOrEmpty(text)) change.ReplaceText(range, fill + text);
			if (change.Operations.Count == 0) return false;
			int caret = ranges.Last().FirstOffset;
			if (!change.Apply()) return false;
			if (options == null || !options.RetainSelection)
				selection.StartOffset = TextDocument.TranslateOffset(snapshot, caret, CurrentSnapshot, true);
			return true;
		}

		private TextRange Adjust(TextRange range, Func<IEditorViewLine, Range, Range> adjust) {
			IEditorViewLine line = GetViewLine(range.FirstOffset);
			Range characters = adjust(line, new Range(line.OffsetToCharacterIndex(range.FirstOffset), line.OffsetToCharacterIndex(range.LastOffset)));
			return new TextRange(line.CharacterIndexToOffset(characters.Min), line.CharacterIndexToOffset(characters.Max));
		}

		public bool ExecuteEditAction(IEditAction action) {
			if (action == null || !action.CanExecute(this)) return false;
			action.Execute(this);
			SyntaxEditor.MacroRecording.OnActionExecuted(action);
			return true;
		}

		public void Activate() {
			SyntaxEditor.ActiveView = this;
			Focus();
		}

		/// <summary>A press in the selection margin selects the line under the mouse.</summary>
		public void StartMouseSelection(MouseButtonEventArgs e) {
			IEditorViewLine line = GetViewLine(LocationToPosition(e.GetPosition(this), LocationToPositionAlgorithm.Block));
			selection.SelectRange(new TextRange(line.StartOffset, line.EndOffsetIncludingLineTerminator));
			e.Handled = true;
		}

		public ITagAggregator<T> CreateTagAggregator<T>() where T : ITag => new TagAggregator<T>();

		public IAdornmentLayer GetAdornmentLayer(IOrderable layerDefinition) {
			if (!adornmentLayers.TryGetValue(layerDefinition.Key, out AdornmentLayer layer))
				adornmentLayers[layerDefinition.Key] = layer = new AdornmentLayer();
			return layer;
		}

		// ---- Caret, scroller, position finder and searcher ----

		int ICaret.Offset {
			get => selection.EndOffset;
			set {
				if (value < 0 || value > CurrentSnapshot.Length) throw new ArgumentOutOfRangeException(nameof(value));
				selection.StartOffset = value;
			}
		}

		TextPosition ICaret.Position {
			get => selection.EndPosition;
			set => selection.StartPosition = value;
		}

		/// <summary>Scrolls so that the caret's line is visible.</summary>
		public void ScrollToCaret() {
			int line = selection.EndPosition.Line, visible = Math.Max(1, (int)(ActualHeight / Math.Max(1, SyntaxEditor.LineHeight)));
			if (line < firstVisiblePosition.Line) SetFirstVisiblePosition(new TextPosition(line, 0), 0);
			else if (line >= firstVisiblePosition.Line + visible) SetFirstVisiblePosition(new TextPosition(line - visible + 1, 0), 0);
		}

		public void ScrollVerticallyByPixels(double pixels) {
			double lines = (pixels + FirstVisiblePositionPixelDelta) / Math.Max(1, SyntaxEditor.LineHeight);
			SetFirstVisiblePosition(new TextPosition(firstVisiblePosition.Line + (int)Math.Floor(lines), 0), 0);
		}

		public TextPosition GetPositionForLineDelta(TextPosition position, int lineDelta, bool usePreferredHorizontalLocation, bool allowVirtualSpace) {
			int line = Math.Max(0, Math.Min(CurrentSnapshot.Lines.Count - 1, position.Line + lineDelta));
			if (usePreferredHorizontalLocation)
				return new ViewLine(this, line).LocationToPosition(selection.PreferredHorizontalLocation - FirstVisibleX, LocationToPositionAlgorithm.BestFit, allowVirtualSpace);
			return new TextPosition(line, allowVirtualSpace ? position.Character : Math.Min(position.Character, CurrentSnapshot.Lines[line].Length));
		}

		public TextPosition GetPositionForLineEnd(TextPosition position) => GetViewLine(position).EndPosition;

		/// <summary>Selects the next place where the selected text occurs again, after the selection or, searching up, before it.</summary>
		public bool FindNextIncremental(bool searchUp) {
			if (selection.IsZeroLength) return false;
			var options = new Text.Searching.SearchOptions { FindText = CurrentSnapshot.GetSubstring(selection.TextRange), MatchCase = true, SearchUp = searchUp };
			var results = CurrentSnapshot.FindNext(options, searchUp ? selection.FirstOffset : selection.LastOffset, true);
			if (results.Results.Count == 0) return false;
			selection.SelectRange(results.Results[0].Captures[0].TextRange);
			return true;
		}
	}
}
