// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public class TextChangeOptions : ITextChangeOptions {
		public bool CheckReadOnly { get; set; }
		public TextChangeOffsetDelta OffsetDelta { get; set; }
		public bool RetainSelection { get; set; }
	}
}
