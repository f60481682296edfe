using System.Windows.Controls;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Button under this library's own type name; the dialog, hover and colour buttons build on
    /// it.
    /// </summary>
    public class CVPButton : Button
    {
    }
}
