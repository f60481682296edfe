// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments {
	/// <summary>Adds and removes one kind of adornment in a view.</summary>
	public interface IAdornmentManager {
		void Close();
	}
}
