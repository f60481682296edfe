// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// hands out the rendering data of an editor, made anew after its look changed.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public class RenderingCache {
		private readonly SyntaxEditor editor;
		private RenderingCacheData data;
		private int version;

		public RenderingCache(SyntaxEditor editor) {
			this.editor = editor;
		}

		/// <summary>All views of the editor share its look.</summary>
		public RenderingCacheData this[ITextView view] => data ?? (data = new RenderingCacheData(editor, version));

		/// <summary>Drops the data so that it is made anew, with a new version, when next asked for.</summary>
		public void Invalidate() {
			data = null;
			version++;
		}
	}
}
