/*
 * A Freezable holding one bindable Model value; declared in resources, it can carry a binding's
 * value to places outside the visual tree.
 */
using System.Windows;

namespace Pelnolia.Controls.Implementations
{
    public class VPBindingProxy : Freezable
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(object), typeof(VPBindingProxy), new UIPropertyMetadata(null));

        public object Model
        {
            get { return GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// Freezable needs this factory to create copies.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new VPBindingProxy();
        }
    }
}
