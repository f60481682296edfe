// Stand-in (ActiproSoftware text library), written from its callers in this project.
namespace ActiproSoftware.Text.Utility {
	public enum OrderPlacement { Before, After }
}
