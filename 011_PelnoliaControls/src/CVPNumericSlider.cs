/*
 * Infragistics numeric slider that takes the application's slider style from resources at
 * construction and keeps its default when the key is absent.
 */
using Infragistics.Controls.Editors;
using System.Windows;

namespace Pelnolia.Controls
{
    public class CVPNumericSlider : XamNumericSlider
    {
        public CVPNumericSlider()
            : base()
        {
            object style = Application.Current.TryFindResource(StyleItemKey);
            if (style != null)
                this.Style = (Style)style;
        }


        private const string StyleItemKey = "PELNOLIA_NumericSliderStyle";
    }
}
