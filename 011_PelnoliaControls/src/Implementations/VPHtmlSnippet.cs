using System;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Parameterobjekt für die Angabe von HTML Snippets im Kontext von Tooltip.
    /// </summary>
    public class VPHtmlSnippet:IVPHtmlSnippet<String>
    {
        /// <summary>
        /// Getter und Setter für das HTML Snippet
        /// </summary>
        public String Snippet { get; set; }
    }
}
