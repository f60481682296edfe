// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments {
	public interface IAdornmentManagerProvider {
		IAdornmentManager GetAdornmentManager(ITextView view);
	}
}
