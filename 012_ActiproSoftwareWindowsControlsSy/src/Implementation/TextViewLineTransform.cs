namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	using ActiproSoftware.Windows.Controls.SyntaxEditor;
	using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
	using ActiproSoftware.Text;
	using ActiproSoftware.Text.Implementation;

	/// <summary>
	/// Represents a vertical margin transformation to apply to a <see cref="ITextViewLine"/>.
	/// </summary>
	internal struct TextViewLineTransform {

		private double bottomMargin;
		private double topMargin;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextViewLineTransform"/> struct.
		/// </summary>
		public TextViewLineTransform(double topMargin, double bottomMargin) {
			// Both margins are stored exactly as given; no range is enforced, so callers decide
			// whether negative values are allowed.
			this.topMargin = topMargin;
			this.bottomMargin = bottomMargin;
		}

		/// <summary>
		/// Gets the amount to apply to the bottom margin.
		/// </summary>
		/// <value>
		/// The amount to apply to the bottom margin.
		/// </value>
		public double BottomMargin {
			get { return bottomMargin; }
		}

		/// <summary>
		/// Gets the amount to apply to the top margin.
		/// </summary>
		/// <value>
		/// The amount to apply to the top margin.
		/// </value>
		public double TopMargin {
			get { return topMargin; }
		}
	}
}
