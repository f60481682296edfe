/*
 * Edit action that opens an IntelliPrompt completion session by offering the request to each
 * completion provider registered as a service on the editor, one at a time, until one accepts. It
 * is available only for a writable document with a language and at least one provider.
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
	public class RequestIntelliPromptAutoCompleteAction : EditActionBase {

		/// <inheritdoc/>
		public override bool CanExecute(IEditorView view) {
			if (view == null)
				throw new ArgumentNullException("view");

			if ((!view.SyntaxEditor.Document.IsReadOnly) && (view.SyntaxEditor.Document.Language != null)) {
				IList<ICompletionProvider> providers = view.SyntaxEditor.GetServices<ICompletionProvider>(false);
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
				
				foreach (ICompletionProvider provider in view.SyntaxEditor.GetServices<ICompletionProvider>(true)) {
					// The first provider whose RequestSession returns true ends the loop, so later
					// providers are not asked.
					if (provider.RequestSession(view, true))
						break;
				}
			}
		}
	}
}
