// Stand-in, written from its callers in this part: the file that held it is not in the first commit.
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments {
	/// <summary>
	/// Defines the adornment layers of the text area, from the back to the front.
	/// </summary>
	public static class AdornmentLayerDefinitions {
		/// <summary>The layer of the text's backgrounds.</summary>
		public static readonly AdornmentLayerDefinition TextBackground = new AdornmentLayerDefinition("TextBackground");

		/// <summary>The layer of highlights, such as that of a collapsible region, behind the text's backgrounds.</summary>
		public static readonly AdornmentLayerDefinition Highlight = new AdornmentLayerDefinition("Highlight", new Ordering(TextBackground.Key, OrderPlacement.Before));

		/// <summary>The layer of the text itself.</summary>
		public static readonly AdornmentLayerDefinition TextForeground = new AdornmentLayerDefinition("TextForeground", new Ordering(TextBackground.Key, OrderPlacement.After));

		/// <summary>The layer of the squiggle lines under the text.</summary>
		public static readonly AdornmentLayerDefinition Squiggle = new AdornmentLayerDefinition("Squiggle", new Ordering(TextForeground.Key, OrderPlacement.After));
	}
}
