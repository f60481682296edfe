namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Marks the content providers of this library's grid columns.
    /// </summary>
    public interface IVPColumnContentProvider
    {
    }
}
