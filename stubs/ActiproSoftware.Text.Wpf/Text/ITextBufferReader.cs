// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public interface ITextBufferReader {
		int Offset { get; set; }
		char Peek();
		char Read();
		/// <summary>Reads up to and including the character, stopping at endOffset at the latest.</summary>
		void ReadThrough(char character, int endOffset);
	}
}
