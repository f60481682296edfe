// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	[Flags]
	public enum SelectionModes { None = 0, ContinuousStream = 1, Block = 2, All = 3 }
}
