// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// clipboard data kept in a WPF data object.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	public class DataObjectDataStore : IDataStore {
		private readonly IDataObject dataObject;

		public DataObjectDataStore() : this(new DataObject()) { }

		public DataObjectDataStore(IDataObject dataObject) {
			this.dataObject = dataObject ?? new DataObject();
		}

		public object GetData(string format) => dataObject.GetData(format);
		public bool GetDataPresent(string format) => dataObject.GetDataPresent(format);
		public void SetData(string format, object data, bool autoConvert) => dataObject.SetData(format, data, autoConvert);
		public IDataObject ToDataObject() => dataObject;
	}
}
