/*
 * Toggle button subclass with an empty constructor, adding no behavior to ToggleButton.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pelnolia.Controls
{
    public class CVPTreeListViewExpander : ToggleButton
    {
        public CVPTreeListViewExpander()
        {

        }


    }

}
