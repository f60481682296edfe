/*
 * Edit action that opens a code snippet selection session for surround-with snippets; it matches
 * the insert-snippet action except for the snippet type passed to each provider.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
	public class RequestIntelliPromptSurroundWithSessionAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			// Requires a writable document with a language and at least one registered code
			// snippet provider.
			if ((!view.SyntaxEditor.Document.IsReadOnly) && (view.SyntaxEditor.Document.Language != null)) {
				IList<ICodeSnippetProvider> providers = view.SyntaxEditor.GetServices<ICodeSnippetProvider>(false);
				return ((providers != null) && (providers.Count > 0));
			}

			return false;
		}

		/// <inheritdoc/>
		public override void Execute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			if (view.SyntaxEditor.Document.Language != null) {
				view.Activate();
				
				// Providers are tried in turn after the view is activated, and the first to return
				// true ends the loop.
				foreach (ICodeSnippetProvider provider in view.SyntaxEditor.GetServices<ICodeSnippetProvider>(true)) {
					if (provider.RequestSelectionSession(view, CodeSnippetTypes.SurroundsWith))
						break;
				}
			}
		}
	}
}
