// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
namespace Pelnolia.Controls.SyntaxEditor.Products {
	/// <summary>
	/// Names the resource strings of this assembly.
	/// </summary>
	internal enum SRName {
		ExAdornmentManagerConstructorNotFound,
		ExAdornmentManagerConstructorUnableToLoad,
	}
}
