// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// the brushes and fonts an editor's margins draw with, taken from the editor; Version
// changes whenever they do.
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public class RenderingCacheData {
		public RenderingCacheData(SyntaxEditor editor, int version) {
			Version = version;
			Brush background = editor.Background ?? SystemColors.WindowBrush, foreground = editor.Foreground ?? SystemColors.WindowTextBrush;
			IndicatorMarginBackground = SystemColors.ControlBrush;
			LineNumberMarginBackground = OutliningMarginBackground = SelectionMarginBackground = RulerMarginBackground = background;
			LineNumberMarginForeground = SystemColors.GrayTextBrush;
			RulerMarginForeground = foreground;
			LineNumberMarginFontFamily = editor.LineNumberMarginFontFamily;
			LineNumberMarginFontSize = editor.FontSize;
			DefaultTextRunProperties = new TextRunMetrics(new Size(editor.CharacterWidth, editor.LineHeight));
		}

		public int Version { get; }
		public TextRunMetrics DefaultTextRunProperties { get; }
		public Brush IndicatorMarginBackground { get; }
		public Brush LineNumberMarginBackground { get; }
		public FontFamily LineNumberMarginFontFamily { get; }
		public double LineNumberMarginFontSize { get; }
		public Brush LineNumberMarginForeground { get; }
		public Brush OutliningMarginBackground { get; }
		public Brush RulerMarginBackground { get; }
		public Brush RulerMarginForeground { get; }
		public Brush SelectionMarginBackground { get; }
	}
}
