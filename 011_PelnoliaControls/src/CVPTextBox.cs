using System.Windows.Controls;

namespace Pelnolia.Controls
{
    /// <summary>
    /// TextBox under this library's own type name; the text field, multi-content and IP address
    /// boxes build on it.
    /// </summary>
    public class CVPTextBox : TextBox
    {
    }
}
