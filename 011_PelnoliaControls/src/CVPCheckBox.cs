namespace Pelnolia.Controls
{
    /// <summary>
    /// Backing implemenation for the generic easy to use CVPCheckBox class.
    /// </summary>
    /// <seealso cref="ActiproSoftware.Windows.Controls.Ribbon.Controls.CheckBox" />
    public class CVPCheckBox : ActiproSoftware.Windows.Controls.Ribbon.Controls.CheckBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CVPCheckBox"/> class.
        /// </summary>
        public CVPCheckBox()
        {
        }
    }
}
