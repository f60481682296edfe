// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// turns a small piece of HTML (b, i, u, br, span and font with a colour) into WPF text.
// Other tags are left out, their text kept; entities are decoded.
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation {
	public class HtmlContentProvider {
		private static readonly Regex Token = new Regex(@"<(/?)(\w+)([^>]*)>|[^<]+|<", RegexOptions.Compiled);
		private static readonly Regex Color = new Regex(@"color\s*[:=]\s*[""']?\s*([#\w]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		private readonly string html;

		public HtmlContentProvider(string htmlSnippet) {
			html = htmlSnippet ?? string.Empty;
		}

		/// <summary>A new text block that shows the HTML.</summary>
		public object GetContent() {
			var block = new TextBlock { TextWrapping = TextWrapping.Wrap };
			var open = new Stack<Span>();
			InlineCollection target = block.Inlines;
			foreach (Match match in Token.Matches(html)) {
				string tag = match.Groups[2].Value.ToLowerInvariant();
				if (!match.Groups[2].Success) target.Add(new Run(WebUtility.HtmlDecode(match.Value)));
				else if (tag == "br") target.Add(new LineBreak());
				else if (match.Groups[1].Value == "/") {
					if (open.Count > 0) {
						open.Pop();
						target = open.Count > 0 ? open.Peek().Inlines : block.Inlines;
					}
				}
				else {
					Span span = tag == "b" ? new Bold() : tag == "i" ? new Italic() : tag == "u" ? new Underline() : new Span();
					Match color = Color.Match(match.Groups[3].Value);
					if (color.Success) {
						try { span.Foreground = (Brush)new BrushConverter().ConvertFromInvariantString(color.Groups[1].Value); }
						catch (System.FormatException) { }
					}
					target.Add(span);
					open.Push(span);
					target = span.Inlines;
				}
			}
			return block;
		}
	}
}
