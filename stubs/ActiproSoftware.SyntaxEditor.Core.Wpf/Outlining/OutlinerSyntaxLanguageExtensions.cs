// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining {
	public static class OutlinerSyntaxLanguageExtensions {
		public static IOutliner GetOutliner(this ISyntaxLanguage language) => language?.GetService<IOutliner>();
	}
}
