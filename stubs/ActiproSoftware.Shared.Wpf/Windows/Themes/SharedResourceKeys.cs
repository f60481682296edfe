// Stand-in (ActiproSoftware shared library), written from its callers in this project.
using System.Windows;

namespace ActiproSoftware.Windows.Themes {
	/// <summary>The keys of the shared theme's styles; an application without that theme finds nothing under them.</summary>
	public static class SharedResourceKeys {
		public static readonly ComponentResourceKey StatusBarEmbeddedSliderStyleKey = new ComponentResourceKey(typeof(SharedResourceKeys), "StatusBarEmbeddedSliderStyleKey");
		public static readonly ComponentResourceKey WorkspaceEmbeddedScrollViewerStyleKey = new ComponentResourceKey(typeof(SharedResourceKeys), "WorkspaceEmbeddedScrollViewerStyleKey");
	}
}
