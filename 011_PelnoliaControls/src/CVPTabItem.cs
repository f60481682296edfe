using System.Windows.Controls;

namespace Pelnolia.Controls
{
    /// <summary>
    /// The tab that CVPTabControl makes for each of its items.
    /// </summary>
    public class CVPTabItem : TabItem
    {
    }
}
