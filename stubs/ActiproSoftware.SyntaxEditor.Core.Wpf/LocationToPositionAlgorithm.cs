// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	/// <summary>How a point maps to a position: the nearest character edge (BestFit) or the character under the point (Block).</summary>
	public enum LocationToPositionAlgorithm { BestFit, Block }
}
