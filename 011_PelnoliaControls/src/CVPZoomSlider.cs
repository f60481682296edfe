/*
 * Slider that, on construction, takes the application's status-bar embedded slider style from the
 * Actipro shared resource keys; if that resource is missing, it keeps its default style.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Themes;

namespace Pelnolia.Controls
{
    public class CVPZoomSlider :Slider
    {
        public CVPZoomSlider()
        {
            this.SetDpZoomSlider();
            
        }

        private void SetDpZoomSlider()
        {
            var keyStanadard = Application.Current.TryFindResource(SharedResourceKeys.StatusBarEmbeddedSliderStyleKey);
            if (keyStanadard != null)
            {
                Style = (Style)keyStanadard;
            }
        }
    }
}
