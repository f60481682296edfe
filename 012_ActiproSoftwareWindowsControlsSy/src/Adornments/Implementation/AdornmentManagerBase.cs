// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation {
	/// <summary>
	/// Base of the adornment managers: keeps the view and the adornment layer of the given definition.
	/// </summary>
	/// <typeparam name="TView">The type of view.</typeparam>
	public abstract class AdornmentManagerBase<TView> : IAdornmentManager where TView : ITextView {
		protected AdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition, bool isForLanguage) {
			if (view == null) throw new ArgumentNullException(nameof(view));
			if (layerDefinition == null) throw new ArgumentNullException(nameof(layerDefinition));
			this.View = view;
			this.IsForLanguage = isForLanguage;
			this.AdornmentLayer = view.GetAdornmentLayer(layerDefinition);
		}

		/// <summary>Gets the layer the manager's adornments are drawn in.</summary>
		public IAdornmentLayer AdornmentLayer { get; private set; }

		/// <summary>Gets whether the manager belongs to the document's language rather than to the view.</summary>
		public bool IsForLanguage { get; private set; }

		/// <summary>Gets whether the manager has been closed.</summary>
		public bool IsClosed { get; private set; }

		/// <summary>Gets the view.</summary>
		public TView View { get; private set; }

		/// <summary>Closes the manager once: it stops following the view and removes its adornments.</summary>
		public void Close() {
			if (this.IsClosed) return;
			this.IsClosed = true;
			this.OnClosed();
		}

		/// <summary>Occurs when the manager is closed.</summary>
		protected virtual void OnClosed() {
			if (this.AdornmentLayer != null) this.AdornmentLayer.RemoveAllAdornments();
		}
	}
}
