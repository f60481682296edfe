// Stand-in (ActiproSoftware text library), written from its callers in this project:
// undo and redo of whole changes, and the marks of the lines that changes touched.
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Undo;

namespace ActiproSoftware.Text.Implementation {
	public class UndoHistory : IUndoHistory {
		private sealed class Entry {
			public IList<ITextChangeOperation> Operations;
			public TextPositionRange? SelectionPositionRange;
		}

		private sealed class Mark {
			public TextSnapshotRange Range;
			public SavePointChangeType Type;
		}

		private readonly TextDocument document;
		private readonly Stack<Entry> undoStack = new Stack<Entry>();
		private readonly Stack<Entry> redoStack = new Stack<Entry>();
		private readonly List<Mark> marks = new List<Mark>();

		public UndoHistory(TextDocument document) {
			this.document = document;
		}

		public bool CanUndo => undoStack.Count > 0;
		public bool CanRedo => redoStack.Count > 0;

		/// <summary>The selection recorded with the change that the last undo or redo applied.</summary>
		public TextPositionRange? LastSelectionPositionRange { get; private set; }

		internal void OnApplied(ITextChange change, IList<ITextChangeOperation> operations, bool recordUndo, SavePointChangeType markType) {
			if (recordUndo) {
				undoStack.Push(new Entry { Operations = operations });
				redoStack.Clear();
			}
			foreach (ITextChangeOperation op in operations)
				marks.Add(new Mark { Range = new TextSnapshotRange(document.CurrentSnapshot, op.StartOffset, op.InsertionEndOffset), Type = markType });
		}

		public void ApplySelectionPositionRange(TextPositionRange positionRange) {
			if (undoStack.Count > 0) undoStack.Peek().SelectionPositionRange = positionRange;
		}

		public bool Undo() {
			if (!CanUndo) return false;
			Entry entry = undoStack.Pop();
			var inverse = entry.Operations.Reverse().Select(op => (ITextChangeOperation)new TextChangeOperation(op.StartOffset, op.InsertionLength, op.DeletedText, null)).ToList();
			document.Apply(document.CurrentSnapshot.CreateTextChange(TextChangeTypes.Undo), inverse, false, SavePointChangeType.Reverted);
			redoStack.Push(entry);
			LastSelectionPositionRange = entry.SelectionPositionRange;
			return true;
		}

		public bool Redo() {
			if (!CanRedo) return false;
			Entry entry = redoStack.Pop();
			document.Apply(document.CurrentSnapshot.CreateTextChange(TextChangeTypes.Redo), entry.Operations, false, SavePointChangeType.Unsaved);
			undoStack.Push(entry);
			LastSelectionPositionRange = entry.SelectionPositionRange;
			return true;
		}

		public SavePointChangeType GetChangeTypeForLineRange(int startLine, int endLine) {
			ITextSnapshot snapshot = document.CurrentSnapshot;
			for (int i = marks.Count - 1; i >= 0; i--) {
				TextSnapshotRange range = marks[i].Range.TranslateTo(snapshot, TextRangeTrackingModes.ExpandBothEdges);
				if (range.StartPosition.Line <= endLine && range.EndPosition.Line >= startLine) return marks[i].Type;
			}
			return SavePointChangeType.None;
		}
	}
}
