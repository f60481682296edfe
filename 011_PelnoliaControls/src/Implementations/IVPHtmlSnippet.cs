namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// A piece of markup that is shown as it is, for example as tooltip content.
    /// </summary>
    public interface IVPHtmlSnippet<T>
    {
        T Snippet { get; set; }
    }
}
