// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text {
	public enum CharacterCasing { Normal, Upper, Lower, Capitalize, Toggle }
}
