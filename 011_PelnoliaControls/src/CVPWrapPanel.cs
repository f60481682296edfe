/*
 * Animated wrap panel subclass that adds nothing beyond the base constructor.
 */
using ActiproSoftware.Windows.Controls.Views;

namespace Pelnolia.Controls
{
   public class CVPWrapPanel : AnimatedWrapPanel
    {
        public CVPWrapPanel() : base()
        {
           
        }
    }
}
