using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {
	/// <summary>
	/// Pairs a TextFormatter source index with how many real characters that position stands for.
	/// </summary>
	internal class TextControlChar {
		#region Properties

		#region CharacterCount
		/// <summary>
		/// Gets or sets the character count.
		/// </summary>
		/// <remarks>
		/// While <see cref="TextSourceCharacterIndex"/> adheres to the UTF-16 source indexing scheme, this property reports the character count
		/// relative to the output of the <see cref="TextFormatter"/> processing.  This is different because user characters (such as tabs) and
		/// intra text spacer positions are uniquely represented as single static characters to the TextFormatter implementation.  Therefore, this
		/// property is used to keep the real total character count in sync.
		/// 
		/// For example, a single intra text spacer at the beginning of the line (represented by the object replacement character) counts as a
		/// count of 1 and a delta of 0.  If two intra text spacers are present at the beginning of the line, the total count is 2 and the
		/// delta is 1.
		/// </remarks>
		public int CharacterCount {
			get;
			set;
		}
		#endregion

		#region CharacterDelta
		/// <summary>
		/// Gets the character delta (<see cref="CharacterCount"/> - 1).
		/// </summary>
		/// <remarks>
		/// See the remarks on the <see cref="CharacterCount"/> property for important information on how
		/// this value should be used.
		/// </remarks>
		public int CharacterDelta {
			// Example: a count of 3 gives 2 and a count of 1 gives 0, so a single character adds
			// no shift.
			get { return this.CharacterCount - 1; }
		}
		#endregion

		#region IntraTextSpacerTagRange
		/// <summary>
		/// Gets or sets the intra text spacer tag range.
		/// </summary>
		public TagSnapshotRange<IIntraTextSpacerTag> IntraTextSpacerTagRange {
			get;
			set;
		}
		#endregion

		#region TextSourceCharacterIndex
		/// <summary>
		/// Gets or sets the character source index.
		/// </summary>
		/// <remarks>
		/// This property adheres to the UTF-16 source indexing scheme supported by <see cref="TextFormatter"/>.
		/// </remarks>
		public int TextSourceCharacterIndex {
			get;
			set;
		}
		#endregion

		#endregion
	}
}
