namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media;
	using ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting;
	using SyntaxEditor = ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor;
	using Adornments = ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Represents an <see cref="ITextViewLayer"/> for adornments.
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////
	internal class TextAreaContentLayer : FrameworkElement, ITextViewLayer {

		/// <summary>
		/// Selects which visual each line layout supplies (foreground or background) and which
		/// adornment layer definition supplies the key and orderings.
		/// </summary>
		private bool isForeground;
		private VisualCollection Children;

		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Initializes a new instance of a <b>TextAreaContentLayer</b>.
		/// </summary>
		/// <param name="isForeground">Whether this layer is for foreground content.</param>
		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		internal TextAreaContentLayer(bool isForeground) {
			this.isForeground = isForeground;

			// Children are parented to this element; the GetVisualChild and VisualChildrenCount
			// overrides expose them so WPF renders them.
			Children = new VisualCollection(this);
			// The layer only draws text content, so it takes no hit tests and mouse input reaches
			// the elements beneath it.
			IsHitTestVisible = false;
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Updates the collection of layers for the specified <see cref="TextViewLineLayout"/> objects.
		/// </summary>
		/// <param name="lineLayouts">A <see cref="TextViewLineLayoutCollection"/> of <see cref="TextViewLineLayout"/> objects being displayed.</param>
		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		internal void UpdateLines(TextViewLineLayoutCollection lineLayouts) {
			// Reconciles children with the displayed lines. Existing children start as unseen,
			// visuals still in use are marked seen, new visuals are added, and unseen ones are
			// removed afterwards. Visuals that stay are never removed and re-added.
			if (lineLayouts != null) {
				Dictionary<Visual, bool> visuals = new Dictionary<Visual, bool>();
				foreach (Visual visual in Children)
					visuals.Add(visual, false);

				foreach (TextViewLineLayout lineLayout in lineLayouts) {
					Visual visual = (isForeground ? lineLayout.VisualForeground : lineLayout.VisualBackground);
					if (visual != null) {
						if (visuals.ContainsKey(visual))
							visuals[visual] = true;
						else
							Children.Add(visual);
					}
				}

				// Removal waits until every layout has been checked, so only visuals that no
				// displayed line uses any more are dropped.
				foreach (KeyValuePair<Visual, bool> pair in visuals)
					if (!pair.Value)
						Children.Remove(pair.Key);
			}
			else {
				// A null collection means no lines are displayed, so every child is dropped.
				Children.Clear();
			}

			// Redraw is requested whether children changed or not.
			InvalidateVisual();
		}

		#region ITextViewLayer Interface Implementation

		/// <inheritdoc/>
		public string Key {
			get {
				// The background layer takes the text-background definition and the foreground
				// layer the text-foreground one. Orderings follows the same rule, so both always
				// describe the same layer.
				if (!isForeground)
					return Adornments.AdornmentLayerDefinitions.TextBackground.Key;
				else
					return Adornments.AdornmentLayerDefinitions.TextForeground.Key;
			}
		}

		/// <inheritdoc/>
		public System.Collections.Generic.IEnumerable<ActiproSoftware.Text.Utility.Ordering> Orderings {
			get {
				if (!isForeground)
					return Adornments.AdornmentLayerDefinitions.TextBackground.Orderings;
				else
					return Adornments.AdornmentLayerDefinitions.TextForeground.Orderings;
			}
		}

		/// <inheritdoc/>
		public UIElement VisualElement {
			get { return this; }
		}

		#endregion

		#region Protected Overrides

		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Returns a child at the specified index from a collection of child elements.
		/// </summary>
		/// <param name="index">The zero-based index of the <see cref="Visual"/> object in the collection.</param>
		/// <returns>
		/// The <see cref="Visual"/> child of the parent <see cref="Visual"/> object.
		/// </returns>
		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		protected override Visual GetVisualChild(int index) {
			// Rejects indexes outside the children, as the Visual contract expects.
			if (index < 0 || index >= Children.Count)
				throw new ArgumentOutOfRangeException("index");

			return Children[index];
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Returns the number of visual child elements within this element.
		/// </summary>
		/// <value>The number of visual child elements for this element.</value>
		/////////////////////////////////////////////////////////////////////////////////////////////////////////
		protected override int VisualChildrenCount {
			get { return Children.Count; }
		}

		#endregion

    }
}
