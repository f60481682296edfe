using System.Windows;
using System.Windows.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Pelnolia.Controls
{
    /// <summary>
    /// ScrollBar, der mit alternativem Style versehen ist.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Primitives.ScrollBar" />
    public class CVPScrollBar : ScrollBar
    {
        /// <summary>
        /// Resource Key für alternativen Style
        /// </summary>
        private const string StyleKey = "ScrollBarAlternateStyle";
        /// <summary>
        /// Initializes a new instance of the <see cref="CVPScrollBar"/> class.
        /// </summary>
        public CVPScrollBar()
        {
            // The alternate style is looked up under the Ribbon type's resource key, so it is
            // found only when that theme's resources are loaded. If they are not, the default
            // ScrollBar style stays.
            ComponentResourceKey resourceKey = new ComponentResourceKey(typeof(Ribbon), StyleKey);
            object resource = Application.Current.TryFindResource(resourceKey);
            if (resource != null)
            {
                Style = (Style)resource;
            }
        }
    }
}
