// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// exports text as RTF or as HTML in the clipboard's HTML format, each range a paragraph.
// The text goes out plain: no tagger classifies it in this stand-in, so no style applies.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

namespace ActiproSoftware.Text.Exporters {
	public class TextExporterFactory {
		private sealed class Exporter : ITextExporter {
			private readonly System.Func<string, string> format;

			public Exporter(string dataFormat, System.Func<string, string> format) {
				DataFormat = dataFormat;
				this.format = format;
			}

			public string DataFormat { get; }

			public object Export(ITextSnapshot snapshot, IEnumerable<TextRange> textRanges) =>
				format(string.Join("\n", textRanges.Select(r => snapshot.GetSubstring(r))));
		}

		public TextExporterFactory(IHighlightingStyleRegistry highlightingStyleRegistry) {
			HighlightingStyleRegistry = highlightingStyleRegistry;
		}

		/// <summary>The styles that classified text would be exported with.</summary>
		public IHighlightingStyleRegistry HighlightingStyleRegistry { get; }

		public ITextExporter CreateRtf() => new Exporter(DataFormats.Rtf, text => {
			var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fmodern Consolas;}}\f0 ");
			foreach (char c in text) {
				if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
				else if (c == '\n') rtf.Append(@"\par ");
				else if (c == '\t') rtf.Append(@"\tab ");
				else if (c > 127) rtf.Append(@"\u").Append(((int)(short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
				else rtf.Append(c);
			}
			return rtf.Append('}').ToString();
		});

		/// <summary>The clipboard's HTML format: a header with the byte offsets of the document and of the fragment.</summary>
		public ITextExporter CreateHtmlClipboard() => new Exporter(DataFormats.Html, text => {
			const string header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
			string start = "<html><body><!--StartFragment-->", fragment = "<pre>" + WebUtility.HtmlEncode(text) + "</pre>", end = "<!--EndFragment--></body></html>";
			int headerLength = string.Format(CultureInfo.InvariantCulture, header, 0, 0, 0, 0).Length;
			int startFragment = headerLength + Encoding.UTF8.GetByteCount(start), endFragment = startFragment + Encoding.UTF8.GetByteCount(fragment);
			int endHtml = endFragment + Encoding.UTF8.GetByteCount(end);
			return string.Format(CultureInfo.InvariantCulture, header, headerLength, endHtml, startFragment, endFragment) + start + fragment + end;
		});
	}
}
