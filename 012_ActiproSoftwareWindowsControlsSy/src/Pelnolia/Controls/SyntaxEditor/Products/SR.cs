// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
namespace Pelnolia.Controls.SyntaxEditor.Products {
	/// <summary>
	/// Gives the resource strings of this assembly; {0} stands for the type named in the message.
	/// </summary>
	internal static class SR {
		internal static string GetString(SRName name) {
			switch (name) {
				case SRName.ExAdornmentManagerConstructorNotFound: return "The adornment manager type '{0}' has no public constructor that takes a single ITextView parameter.";
				case SRName.ExAdornmentManagerConstructorUnableToLoad: return "The constructors of the adornment manager type '{0}' could not be read.";
				default: return name.ToString();
			}
		}
	}
}
