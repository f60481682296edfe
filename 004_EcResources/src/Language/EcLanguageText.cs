namespace EcResources.Language
{
    /// <summary>
    /// One text of the language table, as EcLanguageManager's indexer returns it.
    /// </summary>
    public class EcLanguageText
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }
}
