// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
// The cursor images themselves are not in the first commit; the standard arrow stands in for them.
using System.Windows.Input;

namespace Pelnolia.Controls.SyntaxEditor.Products {
	/// <summary>
	/// Gives the cursors the editor shows over its margins.
	/// </summary>
	internal static class CustomCursors {
		/// <summary>Gets the cursor over the selection margin, which selects whole lines.</summary>
		internal static Cursor ReverseArrow {
			get { return Cursors.Arrow; }
		}
	}
}
