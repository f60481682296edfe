// Stand-in (ActiproSoftware text library), written from its callers in this project:
// a document whose text changes in whole changes, each making a new snapshot, kept for
// translating offsets between snapshots and for undo.
using System;
using System.Collections.Generic;
using System.Text;
using ActiproSoftware.Text.Undo;

namespace ActiproSoftware.Text.Implementation {
	public class TextDocument : ITextDocument {
		// history[i] holds the operations that made version i + 1 from version i.
		private readonly List<IList<ITextChangeOperation>> history = new List<IList<ITextChangeOperation>>();
		private readonly UndoHistory undoHistory;
		private ITextSnapshot currentSnapshot;

		public TextDocument() {
			currentSnapshot = new TextSnapshot(this, 0, string.Empty);
			undoHistory = new UndoHistory(this);
		}

		public ITextSnapshot CurrentSnapshot => currentSnapshot;
		public bool IsReadOnly { get; set; }
		public int TabSize { get; set; } = 4;
		public bool AutoConvertTabsToSpaces { get; set; }
		public IUndoHistory UndoHistory => undoHistory;

		public string Text {
			get => currentSnapshot.Text;
			set => SetText(value);
		}

		public event EventHandler<TextSnapshotChangedEventArgs> TextChanged;

		public bool DeleteText(ITextChangeType type, int offset, int length) => ReplaceText(type, offset, length, null, null);
		public bool DeleteText(ITextChangeType type, int offset, int length, ITextChangeOptions options) => ReplaceText(type, offset, length, null, options);
		public bool DeleteText(ITextChangeType type, TextRange textRange, ITextChangeOptions options) => ReplaceText(type, textRange, null, options);
		public bool InsertText(ITextChangeType type, int offset, string text) => ReplaceText(type, offset, 0, text, null);
		public bool ReplaceText(ITextChangeType type, TextRange textRange, string text) => ReplaceText(type, textRange, text, null);
		public bool ReplaceText(ITextChangeType type, TextRange textRange, string text, ITextChangeOptions options) => ReplaceText(type, textRange.FirstOffset, textRange.AbsoluteLength, text, options);

		public bool ReplaceText(ITextChangeType type, int offset, int length, string text, ITextChangeOptions options) {
			ITextChange change = currentSnapshot.CreateTextChange(type, options);
			change.ReplaceText(offset, length, text);
			return change.Apply();
		}

		public bool SetText(string text) => SetText(TextChangeTypes.Custom, text);

		public bool SetText(ITextChangeType type, string text) {
			var change = (TextChange)currentSnapshot.CreateTextChange(type, null);
			change.ReplaceText(0, currentSnapshot.Length, text);
			change.LastTextReplacementOperationIndex = 0;
			return change.Apply();
		}

		internal static string NormalizeLineTerminators(string text) =>
			string.IsNullOrEmpty(text) ? string.Empty : text.Replace("\r\n", "\n").Replace('\r', '\n');

		/// <summary>Applies a change made against any snapshot of this document.</summary>
		internal bool ApplyChange(TextChange change) {
			if (change.Options.CheckReadOnly && IsReadOnly) return false;
			bool sequential = change.Options.OffsetDelta == TextChangeOffsetDelta.SequentialOnly;
			var applied = new List<ITextChangeOperation>();
			foreach (ITextChangeOperation op in change.Operations) {
				int start = TranslateOffset(change.Snapshot, op.StartOffset, currentSnapshot, true);
				int end = TranslateOffset(change.Snapshot, op.DeletionEndOffset, currentSnapshot, false);
				if (sequential) {
					foreach (ITextChangeOperation earlier in applied) {
						start = Shift(start, earlier.StartOffset, earlier.DeletionLength, earlier.InsertionLength, true);
						end = Shift(end, earlier.StartOffset, earlier.DeletionLength, earlier.InsertionLength, false);
					}
				}
				applied.Add(new TextChangeOperation(start, Math.Max(0, end - start), op.InsertedText, null));
			}
			return Apply(change, applied, true, SavePointChangeType.Unsaved);
		}

		/// <summary>Applies operations, each given in the text the earlier ones left; records them for translation and, if asked, for undo.</summary>
		internal bool Apply(ITextChange change, IList<ITextChangeOperation> operations, bool recordUndo, SavePointChangeType markType) {
			var text = new StringBuilder(currentSnapshot.Text);
			var done = new List<ITextChangeOperation>();
			foreach (ITextChangeOperation op in operations) {
				int start = Math.Max(0, Math.Min(text.Length, op.StartOffset));
				int length = Math.Max(0, Math.Min(text.Length - start, op.DeletionLength));
				if (length == 0 && op.InsertionLength == 0) continue;
				string deleted = text.ToString(start, length);
				text.Remove(start, length).Insert(start, op.InsertedText);
				done.Add(new TextChangeOperation(start, length, op.InsertedText, deleted));
			}
			if (done.Count == 0) return false;
			ITextSnapshot oldSnapshot = currentSnapshot;
			history.Add(done);
			currentSnapshot = new TextSnapshot(this, history.Count, text.ToString());
			if (change is TextChange textChange) textChange.Operations = done;
			undoHistory.OnApplied(change, done, recordUndo, markType);
			TextChanged?.Invoke(this, new TextSnapshotChangedEventArgs(oldSnapshot, currentSnapshot, change));
			return true;
		}

		/// <summary>Where an offset of one snapshot lies in another snapshot of the same document.</summary>
		public static int TranslateOffset(ITextSnapshot from, int offset, ITextSnapshot to, bool positive) {
			if (from == null || to == null || from == to) return offset;
			if (!(from.Document is TextDocument document) || from.Document != to.Document) return Math.Max(0, Math.Min(to.Length, offset));
			if (from.Version < to.Version) {
				for (int v = from.Version; v < to.Version; v++)
					foreach (ITextChangeOperation op in document.history[v])
						offset = Shift(offset, op.StartOffset, op.DeletionLength, op.InsertionLength, positive);
			}
			else {
				for (int v = from.Version - 1; v >= to.Version; v--) {
					IList<ITextChangeOperation> ops = document.history[v];
					for (int i = ops.Count - 1; i >= 0; i--)
						offset = Shift(offset, ops[i].StartOffset, ops[i].InsertionLength, ops[i].DeletionLength, positive);
				}
			}
			return Math.Max(0, Math.Min(to.Length, offset));
		}

		private static int Shift(int offset, int start, int deletionLength, int insertionLength, bool positive) {
			if (offset < start) return offset;
			if (offset > start + deletionLength || (offset == start + deletionLength && deletionLength > 0)) return offset - deletionLength + insertionLength;
			return positive ? start + insertionLength : start;
		}
	}
}
