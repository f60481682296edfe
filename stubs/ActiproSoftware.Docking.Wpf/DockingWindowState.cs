// Stand-in (ActiproSoftware Docking), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.Docking {
	public enum DockingWindowState { Docked, Floating, AutoHide, Document }
}
