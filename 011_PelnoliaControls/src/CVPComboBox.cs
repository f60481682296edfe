/*
 * Ribbon combo box subclass that adds nothing beyond the base constructor.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Pelnolia.Controls
{
    public class CVPComboBox : ComboBox
    {
        public CVPComboBox()
            : base()
        {
        }
    }
}
