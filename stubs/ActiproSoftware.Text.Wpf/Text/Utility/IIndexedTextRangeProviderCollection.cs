// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Utility {
	/// <summary>A list of items with text ranges, in offset order, read by index.</summary>
	public interface IIndexedTextRangeProviderCollection {
		int GetCount();
		ITextRangeProvider GetItem(int index);
	}
}
