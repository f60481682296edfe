using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.EditActions {
	/// <summary>
	/// Represents a quick info request action for intelliprompt.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="Intelli")]
	public class RequestIntelliPromptQuickInfoSessionAction : EditActionBase {
		
		/// <summary>
		/// Gets or sets the target offset for which to request quick info.
		/// </summary>
		public int? TargetOffset { get; set; }

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="CanExecute"]/*' />
		public override bool CanExecute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Check for a document language
			if (view.SyntaxEditor.Document.Language != null) {
				// Ensure there are available quick info services
				IList<IQuickInfoProvider> providers = view.SyntaxEditor.GetServices<IQuickInfoProvider>(false);
				// An empty or missing provider list disables the action even when the document has
				// a language.
				return ((providers != null) && (providers.Count > 0));
			}

			// Without a document language no quick info provider is consulted, so the action stays
			// disabled.
			return false;
		}

		/// <include file='Inclusions.xml' path='Inclusions/EditAction[@name="Execute"]/*' />
		public override void Execute(IEditorView view) {
			// Verify arguments
			if (view == null)
				throw new ArgumentNullException("view");

			// Check for a document language
			if (view.SyntaxEditor.Document.Language != null) {
				// Activate
				view.Activate();

				// Try to invoke the quick info services
				var providers = view.SyntaxEditor.GetServices<IQuickInfoProvider>(true);
				// Providers are tried in order; the first that returns a context and accepts the
				// request ends the loop, so later providers are not asked.
				foreach (IQuickInfoProvider provider in providers) {
					// Try to get a context for the point
					object context = provider.GetContext(view, this.TargetOffset ?? view.Selection.EndOffset);
					if ((context != null) && (provider.RequestSession(view, context, false)))
						break;
				}
			}
		}
	}
}
