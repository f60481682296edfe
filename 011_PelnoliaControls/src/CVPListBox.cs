/*
 * WPF list box subclass that adds no behavior to the base class.
 */
using System.Windows.Controls;

namespace Pelnolia.Controls
{
    public class CVPListBox : ListBox
    {
        public CVPListBox()
        {
        }
    }
}
