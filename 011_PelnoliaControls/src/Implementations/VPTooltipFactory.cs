using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using System;

namespace Pelnolia.Controls.Implementations
{
	/// <summary>
	/// Builds tooltip content either as HTML through the SyntaxEditor HtmlContentProvider or as a
	/// structured CVPTooltipContent.
	/// </summary>
	public class VPTooltipFactory
    {
        //*****************************************************************************
        #region Members
        // Singleton.
        public static VPTooltipFactory Instance = new VPTooltipFactory();

        /// <summary>
        /// Shared provider for the empty tooltip, built once and returned for null or empty input.
        /// </summary>
        private readonly HtmlContentProvider _provider = null;

        #endregion Members

        //*****************************************************************************
        #region Constructor

        /// <remarks>
        /// private since singleton;
        /// </remarks>
        private VPTooltipFactory()
        {
            _provider = new HtmlContentProvider("<span style=\"color: blue;\"></span>");
        }
        #endregion Constructor

        //*****************************************************************************
        #region Functions

        /// <summary>
        /// Erstellt HTML Tooltips anhand dem mitgegebenen Text.
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public object HtmlTooltip(string content)
        {
            // Plain text is escaped before it goes into the markup, so any tags in it are shown as
            // text and not rendered.
            if (!String.IsNullOrEmpty(content))
            {
                content = MakeValidHtmlFormat(content);
                // The span opened here is not closed in the markup.
                return new HtmlContentProvider(String.Format("<span style=\"color: blue;\"><b>{0}</b>", content)).GetContent();
            }
            return _provider.GetContent();
        }


        /// <summary>
        /// Erstellt HTML Tooltips anhand dem mitgegebenen HTML Snippet.
        /// </summary>
        /// <param name="htmlSnippet"></param>
        /// <returns></returns>
        public Object HtmlTooltip(VPHtmlSnippet htmlSnippet)
        {
            // Unlike the string overload, the snippet is passed on as markup without escaping; a
            // null htmlSnippet throws here.
            if (String.IsNullOrEmpty(htmlSnippet.Snippet))
            {
                return _provider.GetContent();
            }

            return new HtmlContentProvider(htmlSnippet.Snippet).GetContent();
        }


        /// <summary>
        /// Erstellt das Objekt des Typs CVPTooltipContent anhand der übergebenen Nachricht.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public CVPTooltipContent Tooltip(string message)
        {
            return Tooltip(message, null, null, null);
        }

        /// <summary>
        /// Erstellt das Objekt des Typs CVPTooltipContent anhand der übergebenen Nachricht.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        public CVPTooltipContent Tooltip(string message, string header)
        {
            return Tooltip(message, header, null, null);
        }

        /// <summary>
        /// Erstellt das Objekt des Typs CVPTooltipContent anhand der übergebenen Nachricht.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="header"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public CVPTooltipContent Tooltip(string message, string header, string description)
        {
            return Tooltip(message, header, description, null);
        }

        /// <summary>
        /// Erstellt das Objekt des Typs CVPTooltipContent anhand der übergebenen Parameter.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="header"></param>
        /// <param name="description"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public CVPTooltipContent Tooltip(string message, string header, string description, string remark)
        {
            // Message is always set, even when null; the optional parts are set only when they are
            // non-empty, so their defaults stay in place otherwise.
            CVPTooltipContent content = new CVPTooltipContent()
            {
                Message = message
            };

            if (!String.IsNullOrEmpty(header))
            {
                content.Header = header;
            }

            if (!String.IsNullOrEmpty(description))
            {
                content.Description = description;
            }

            if (!String.IsNullOrEmpty(remark))
            {
                content.Remark = remark;
            }
            return content;
        }

        /// <summary>
        /// Wandelt Sonderzeichen wie § in ein anderes Format für HTML um.  
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static string MakeValidHtmlFormat(string source)
        {
            var result = source;
            if (!string.IsNullOrEmpty(result))
            {
                // The ampersand must be replaced first; if it ran later, it would escape the
                // ampersands of the entities added by the other replacements again, for example
                // "<" would turn into "&amp;lt;".
                result = result.Replace("&", "&amp;");
                result = result.Replace("<", "&lt;");
                result = result.Replace(">", "&gt;");
                result = result.Replace("\"", "&quot;");
                result = result.Replace("§", "&sect;");
                // Also replaces hyphens inside words with a minus sign, so "A-B" is shown as
                // "A−B".
                result = result.Replace("-", "&minus;");
                result = result.Replace("*", "&lowast;");
                result = result.Replace("#", "&loz;");
            }
            return result;
        }

        #endregion Functions
    }
}
