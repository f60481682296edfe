using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;

namespace Pelnolia.S7System.Extension {

  /// <summary>
  /// Provides extension methods for working with syntax languages.
  /// </summary>
  public static class VPSyntaxLanguageExtension {

    /// <summary>
    /// Creates a code document using the specified language and optional text.
    /// </summary>
    /// <param name="language">The syntax language.</param>
    /// <param name="text">The optional text to set in the document.</param>
    /// <returns>A code document.</returns>
    public static ICodeDocument CreateCodeDocument(this ISyntaxLanguage language, string text = null) {
      // The language is assigned before the text, so the initial text is parsed with that
      // language.
      var doc = new EditorDocument { Language = language };
      // With null text the document stays empty; an empty string is still passed on to SetText.
      if (text != null) {
        doc.SetText(text);
      }
      return doc;
    }

    /// <summary>
    /// Creates a text snapshot using the specified language and text.
    /// </summary>
    /// <param name="language">The syntax language.</param>
    /// <param name="text">The text to set in the document.</param>
    /// <returns>A text snapshot.</returns>
    public static ITextSnapshot CreateTextSnapshot(this ISyntaxLanguage language, String text) {
      return CreateCodeDocument(language, text).CurrentSnapshot;
    }

    /// <summary>
    /// Creates a text snapshot reader using the specified language and text.
    /// </summary>
    /// <param name="language">The syntax language.</param>
    /// <param name="text">The text to set in the document.</param>
    /// <returns>A text snapshot reader.</returns>
    public static ITextSnapshotReader CreateTextSnapshotReader(this ISyntaxLanguage language, String text) {
      // The reader starts at offset zero, at the very beginning of the snapshot.
      return CreateTextSnapshot(language, text).GetReader(0);
    }
  }
}
