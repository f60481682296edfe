/*
 * Returns StringTemplate for string items and null for anything else, which then falls back to the
 * default template choice.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelnolia.Controls.Implementations
{
    public class VPStringContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is string))
                return null;
            return StringTemplate;
        }
    }
}
