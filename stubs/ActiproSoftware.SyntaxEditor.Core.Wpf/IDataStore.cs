// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>Data in several formats, as the clipboard holds it.</summary>
	public interface IDataStore {
		object GetData(string format);
		bool GetDataPresent(string format);
		void SetData(string format, object data, bool autoConvert);
		IDataObject ToDataObject();
	}
}
