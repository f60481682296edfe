// Stand-in (ActiproSoftware text library), written from its callers in this project.
using System.Collections.ObjectModel;

namespace ActiproSoftware.Text.Utility {
	public class SimpleObservableCollection<T> : ObservableCollection<T> {
	}
}
