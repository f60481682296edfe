using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Exporters;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a copy to clipboard edit action.
	/// </summary>
	public class CopyToClipboardAction : EditActionBase {
		
		/// <summary>
		/// Gets whether the clip board data should be appended.
		/// </summary>
		protected virtual bool Append { 
			get { return false; } 
		}

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal static void PerformCutCopy(IEditorView view, bool append, bool cut, bool forceCutLine) {
			IDataStore dataStore = null;
			string existingData = null;

			// Attempt to reuse existing data store
			if (append) {
				// Existing text is read only when appending, with Unicode text preferred over
				// plain text.
				dataStore = ClipboardAccessor.GetDataStore();
				if (dataStore != null) {
					if (dataStore.GetDataPresent(DataFormats.UnicodeText))
						existingData = dataStore.GetData(DataFormats.UnicodeText) as string;
					else if (dataStore.GetDataPresent(DataFormats.Text))
						existingData = dataStore.GetData(DataFormats.Text) as string;
				}
			}

			// Ensure existing data is just an empty string if not set
			if (existingData == null)
				existingData = string.Empty;

			// Create a data store
			dataStore = ClipboardAccessor.CreateDataStore();
			// A fresh store is always built, even when appending, so earlier clipboard formats
			// survive only as the text prefix. A null store means no clipboard update at all.
			if (dataStore == null)
				return;

			// Determine highlighting style registry to use
			var highlightingStyleRegistry = ((view.SyntaxEditor.PrintSettings != null) ? view.SyntaxEditor.PrintSettings.HighlightingStyleRegistry : null);
			// The print settings registry wins when present, so exported HTML and RTF then use
			// print styling.
			if (highlightingStyleRegistry == null)
				highlightingStyleRegistry = view.SyntaxEditor.HighlightingStyleRegistry;
			TextExporterFactory textExporterFactory = new TextExporterFactory(highlightingStyleRegistry);
			var exports = new List<ITextExporter>();

			// Determine whether to export html and/or rtf
			if (view.SyntaxEditor.CanCutCopyDragWithHtml)
				exports.Add(textExporterFactory.CreateHtmlClipboard());
			// HTML and RTF can both be exported; each becomes its own clipboard format.
			if (view.SyntaxEditor.CanCutCopyDragWithRtf)
				exports.Add(textExporterFactory.CreateRtf());

			// Prepare
			ITextSnapshot snapshot = view.CurrentSnapshot;
			var textRanges = new List<TextRange>();

			// Handle line cutting/copying
			ITextSnapshotLine startLine = null, endLine = null;
			// Line mode covers an empty selection or a forced line cut and works on whole lines.
			if (forceCutLine || view.Selection.IsZeroLength) {
				TextPosition startPosition = view.Selection.FirstPosition;
				TextPosition endPosition = view.Selection.LastPosition;

				// Cannot perform action on virtual lines
				if (view.IsVirtualLine(startPosition.Line) || view.IsVirtualLine(endPosition.Line))
					return;

				// Get first and last lines
				IEditorViewLine firstViewLine = view.GetViewLine(startPosition);
				IEditorViewLine lastViewLine = view.GetViewLine(endPosition);
				if ((firstViewLine == null) || (lastViewLine == null))
					return;
				startLine = view.CurrentSnapshot.Lines[firstViewLine.StartPosition.Line];
				endLine = view.CurrentSnapshot.Lines[lastViewLine.EndPosition.Line];

				// If option is set then don't copy blank data to clipboard
				string substring = view.CurrentSnapshot.GetSubstring(new TextRange(startLine.StartOffset, endLine.EndOffset), LineTerminator.NewLine);
				// Blank-only lines are skipped unless forced or allowed by the option, but a cut
				// still removes them. No clipboard update and no event follow.
				if ((!forceCutLine) && (!view.SyntaxEditor.CanCutCopyBlankLineWhenNoSelection) && (substring.Trim().Length == 0)) {
					// Still may need to perform cut operation
					if (cut)
						view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Cut, new TextRange(startLine.StartOffset, endLine.EndOffsetIncludingLineTerminator), new EditorViewTextChangeOptions(view) { CheckReadOnly = true });

					return;
				}

				// Flag the data as a line cut/copy when not on the last line
				if (!endLine.IsLastLine)
					dataStore.SetData("VisualStudioEditorOperationsLineCutCopyClipboardTag", true, false);

				// Set data
				dataStore.SetData(DataFormats.UnicodeText, existingData + substring + (endLine.IsLastLine ? string.Empty : Environment.NewLine), true);
				// A line terminator is added except on the last line, which has none; the tag set
				// just above marks the data as whole-line only in that same case.
				dataStore.SetData(DataFormats.Text, existingData + substring + (endLine.IsLastLine ? string.Empty : Environment.NewLine), true);

				// Add range
				textRanges.Add(new TextRange(startLine.StartOffset, endLine.EndOffsetIncludingLineTerminator));
			}
			else {
				// If option is set then don't copy blank data to clipboard
				if (view.Selection.TextRange.IsZeroLength)
					return;

				// Set column select if appropriate
				if (view.Selection.Mode == SelectionModes.Block)
					dataStore.SetData("MSDEVColumnSelect", true, false);

				// Add text ranges
				textRanges.AddRange(view.Selection.GetTextRanges());
				// Block selections yield several ranges; exporters receive every range, while the
				// plain text comes from SelectedText.
				string selectedText = view.SelectedText;
				dataStore.SetData(DataFormats.UnicodeText, existingData + selectedText, true);
				dataStore.SetData(DataFormats.Text, existingData + selectedText, true);
			}

			// Export any requested formats
			if ((exports.Count > 0) && (textRanges.Count > 0)) {
				// Exporters without a data format are skipped, and a null export leaves that
				// format out.
				foreach (ITextExporter exporter in exports) {
					if ((exporter != null) && (!string.IsNullOrEmpty(exporter.DataFormat))) {
						object obj = exporter.Export(snapshot, textRanges);
						if (obj != null)
							dataStore.SetData(exporter.DataFormat, obj, true);
					}
				}
			}

			// Let the syntax editor know
			view.SyntaxEditor.RaiseCutCopyDragEvent(new CutCopyDragEventArgs(cut ? CutCopyDragAction.CutToClipboard : CutCopyDragAction.CopyToClipboard, dataStore));

			// Set clip board
			ClipboardAccessor.SetDataStore(dataStore);

			// Handle cutting
			if (cut) {
				// Deletion happens only after the store is on the clipboard.
				if (forceCutLine || view.Selection.IsZeroLength) {
					// Guards against an empty range, such as an empty last line with no
					// terminator.
					if (startLine.StartOffset < endLine.EndOffsetIncludingLineTerminator) {
						view.SyntaxEditor.Document.DeleteText(TextChangeTypes.Cut, new TextRange(startLine.StartOffset, endLine.EndOffsetIncludingLineTerminator), 
							new EditorViewTextChangeOptions(view) { CheckReadOnly = true });
					}
				}
				else
					view.DeleteSelectedText(TextChangeTypes.Cut, new EditorViewTextChangeOptions(view) { CheckReadOnly = true, VirtualCharacterFill = false });
			}
			else {
				// Collapse selection
				if ((view.SyntaxEditor.SelectionCollapsesOnCopy) && (!view.Selection.IsZeroLength))
					new CollapseSelectionAction().Execute(view);
			}
		}
		
		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Copy never deletes; Append lets subclasses add to the existing clipboard text.
			PerformCutCopy(view, this.Append, false, false);
		}
	}
}
