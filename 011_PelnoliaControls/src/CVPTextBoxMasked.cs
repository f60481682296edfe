/*
 * Actipro masked text box subclass that adds no behaviour of its own.
 */
using ActiproSoftware.Windows.Controls.Editors;


namespace Pelnolia.Controls
{
    public class CVPTextBoxMasked : MaskedTextBox
    {
        public CVPTextBoxMasked()
            : base()
        {

        }
    }

}
