namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	using ActiproSoftware.Windows.Controls.SyntaxEditor;
	using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
	using ActiproSoftware.Text;
	using ActiproSoftware.Text.Implementation;
	using ActiproSoftware.Text.Utility;
	using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting;

	/// <summary>
	/// Represents a visual line within a <see cref="IEditorView"/>.
	/// </summary>
	internal class EditorViewLine : TextViewLine, IEditorViewLine {

		private TextViewLineVisibility visibility;

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorViewLine"/> class.
		/// </summary>
		public EditorViewLine(IEditorView view, TextViewLineLayout layout) 
			: base(view, layout) {
		}

		/// <summary>
		/// Sets the <see cref="Visibility"/> property of the view line.
		/// </summary>
		/// <param name="value">The new <see cref="Visibility"/> value.</param>
		internal void SetVisibility(TextViewLineVisibility value) {
			// Set by the owning layout code; the Visibility property only reports this stored
			// value.
			visibility = value;
		}

		#region IEditorViewLine Members
		#region IsVirtualCharacter

		/// <summary>
		/// Returns a value indicating if the specified character index is virtual.
		/// </summary>
		/// <param name="characterIndex">The index of the character.</param>
		/// <param name="lineTerminatorsAreVirtual">if set to <c>true</c>, line terminators are considered virtual.</param>
		/// <returns>
		/// A value indicating if the specified character index is virtual.
		/// </returns>
		public bool IsVirtualCharacter(int characterIndex, bool lineTerminatorsAreVirtual) {
			// A character is virtual when it lies past the end of the line's text; with
			// lineTerminatorsAreVirtual the limit drops by one. Example: CharacterCount 5 gives
			// indexes 6 and up as virtual, or 5 and up when terminators count as virtual.
			return (characterIndex > CharacterCount - (lineTerminatorsAreVirtual ? 1 : 0));
		}

		#endregion
		#region IsVirtualLine

		/// <summary>
		/// Returns a value indicating if the line is virtual.
		/// </summary>
		/// <returns>
		/// A value indicating if the line is virtual.
		/// </returns>
		public bool IsVirtualLine {
			// A line of this type is always backed by real text, so it is never virtual.
			get { return false; }
		}

		#endregion
		#region LocationToCharacterIndex

		/// <summary>
		/// Converts the specified x location to a character index.
		/// </summary>
		/// <param name="x">The horizontal location.</param>
		/// <param name="algorithm">The <see cref="LocationToPositionAlgorithm"/> that should be used.</param>
		/// <returns>
		/// The character index.
		/// </returns>
		public int LocationToCharacterIndex(double x, LocationToPositionAlgorithm algorithm) {
			return Layout.LocationToCharacterIndex(View, x, algorithm);
		}

		#endregion
		#region LocationToOffset

		/// <summary>
		/// Converts the specified x location to an offset.
		/// </summary>
		/// <param name="x">The horizontal location.</param>
		/// <param name="algorithm">The <see cref="LocationToPositionAlgorithm"/> that should be used.</param>
		/// <returns>
		/// The offset.
		/// </returns>
		public int LocationToOffset(double x, LocationToPositionAlgorithm algorithm) {
			return Layout.LocationToOffset(View, x, algorithm);
		}

		#endregion
		#region LocationToPosition

		/// <summary>
		/// Converts the specified x location to a text position.
		/// </summary>
		/// <param name="x">The horizontal location.</param>
		/// <param name="algorithm">The <see cref="LocationToPositionAlgorithm"/> that should be used.</param>
		/// <returns>
		/// The text position.
		/// </returns>
		public TextPosition LocationToPosition(double x, LocationToPositionAlgorithm algorithm) {
			return this.LocationToPosition(x, algorithm, false);
		}

		/// <summary>
		/// Converts the specified x location to a text position.
		/// </summary>
		/// <param name="x">The horizontal location.</param>
		/// <param name="algorithm">The <see cref="LocationToPositionAlgorithm"/> that should be used.</param>
		/// <param name="forceVirtualSpace">if set to <c>true</c> a virtual space will be forced if appropriate.</param>
		/// <returns>
		/// The text position.
		/// </returns>
		public TextPosition LocationToPosition(double x, LocationToPositionAlgorithm algorithm, bool forceVirtualSpace) {
			return Layout.LocationToPosition(View, x, algorithm, forceVirtualSpace);
		}

		#endregion
		#region NextLine

		/// <summary>
		/// Gets the next line.
		/// </summary>
		/// <value>
		/// The next line.
		/// </value>
		public IEditorViewLine NextLine {
			// Neighbours are looked up through the view each time, so the result reflects the
			// current layout and may be null at either end.
			get { return View.GetViewLine(this, 1); }
		}

		#endregion
		#region PreviousLine

		/// <summary>
		/// Gets the previous line.
		/// </summary>
		/// <value>
		/// The previous line.
		/// </value>
		public IEditorViewLine PreviousLine { 
			get { return View.GetViewLine(this, -1); } 
		}
		#endregion
		#region TabStopLevel

		/// <summary>
		/// Gets or sets the tab stop level.
		/// </summary>
		/// <value>
		/// The tab stop level.
		/// </value>
		public int TabStopLevel {
			get {
				// The tab size is floored at 1 so a zero or negative setting never divides by
				// zero. Example: IndentAmount 9 with tab size 4 gives level 2; the leftover column
				// is dropped.
				int tabStopCharacters = Math.Max(1, View.SyntaxEditor.Document.TabSize);
				return IndentAmount / tabStopCharacters;
			}
			set {
				// Negative levels are treated as zero, which removes the indent entirely.
				int newValue = Math.Max(0, value);

				// The indent is built from spaces (tab size times level) or one tab per level,
				// matching the document's tab conversion setting.
				string indentText = View.SyntaxEditor.Document.AutoConvertTabsToSpaces
					? new string(' ', View.SyntaxEditor.Document.TabSize * newValue)
					: new string('\t', newValue);

				// Create the text change
				ITextChange change = View.CurrentSnapshot.CreateTextChange(TextChangeTypes.AutoIndent, new EditorViewTextChangeOptions(View) { RetainSelection = true });
				// Only the whitespace from the line start to the first non-whitespace character is
				// replaced, so the line's content is untouched.
				change.ReplaceText(new TextRange(StartOffset, FirstNonWhitespaceOffset), indentText);
				change.Apply();
			}
		}

		#endregion

		/// <summary>Returns a string representation of this view line and its text range.</summary>
		/// <returns>A <see cref="T:System.String"/> describing this view line.</returns>
		public override string ToString() {
			return string.Format(CultureInfo.CurrentCulture, "EditorViewLine[{0}]", this.TextRange);
		}

		/// <summary>
		/// Gets the view the snapshot is rendered within.
		/// </summary>
		/// <value>
		/// The view the snapshot is rendered within.
		/// </value>
		public IEditorView View {
			// Null when the base view is not an IEditorView; the navigation and indent members
			// dereference it without a check.
			get { return base.ViewCore as IEditorView; }
		}

		/// <summary>
		/// Gets the visibility of the view line.
		/// </summary>
		/// <value>
		/// A <see cref="TextViewLineVisibility"/> value.
		/// </value>
		public override TextViewLineVisibility Visibility {
			get { return visibility; }
		}

		#endregion
	}
}
