/*
 * A status-bar user control that shows a caption in its label and holds a VPItem for whoever
 * placed it, with a fade storyboard from its resources replayed on each mouse press. Caption is
 * stored in a dependency property and also pushed into the label by its CLR setter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Pelnolia.VPSystem.VPObjects;
using UserControl = System.Windows.Controls.UserControl;

namespace Pelnolia.VPSystem.VPGui.Controls
{
    /// <summary>
    ///     Interaktionslogik für VPStatusbarNavigationItem.xaml
    /// </summary>
    public partial class VPStatusbarNavigationItem : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null and no change callback runs. The
        /// control only stores the value and never reads it.
        /// </summary>
        public static readonly DependencyProperty ItemProperty
            = DependencyProperty.Register("Item", typeof (VPItem), typeof (VPStatusbarNavigationItem));

        public static readonly DependencyProperty CaptionProperty
            = DependencyProperty.Register("Caption", typeof (string), typeof (VPStatusbarNavigationItem));

        public string Caption
        {
            get {
                return (string)this.GetValue(CaptionProperty);
            }
            set {
                this.SetValue(CaptionProperty, value);
                // Only this CLR setter updates the label. A binding, style or SetValue call on
                // CaptionProperty writes the property directly and leaves the label's text as it
                // was.
                label.Content = value;
            }
        }

        public VPItem Item
        {
            get {
                return (VPItem)this.GetValue(ItemProperty);
            }
            set {
                this.SetValue(ItemProperty, value);
            }
        }

        public VPStatusbarNavigationItem()
        {
            // Creates the label field, which must exist before Caption is set.
            InitializeComponent();
        }

        /// <summary>
        /// Click feedback: replays the label's fade-in. The event stays unhandled, so the host
        /// that placed the item can react to the click.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Storyboard)Resources["StoryboardLabel"]).Begin(this);
        }
    }
}
