/*
 * Base for unbound grid column content providers. It gives each provider a CellObject slot and a
 * ValueHolder, which is a FrameworkElement with one Value dependency property that can serve as a
 * binding target.
 */
using System.Windows;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;

namespace Pelnolia.Controls.Implementations
{
    public abstract class VPUnboundColumnContentProviderBase : ColumnContentProviderBase, IVPColumnContentProvider
    {
        #region Dependency properties

        protected VPValueHolder ValueHolder { get; private set; }

        #endregion

        #region Accessors

        protected Cell CellObject { get; set; }

        #endregion

        #region C'tor / D'tor

        protected VPUnboundColumnContentProviderBase()
        {
            // Each provider gets one holder, created here and never replaced, because the setter
            // is private.
            ValueHolder = new VPValueHolder();
        }
        #endregion

        #region VP Class

        protected class VPValueHolder : FrameworkElement
        {
            #region Dependency properties

            public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
                "Value", typeof(object), typeof(VPValueHolder),
                new PropertyMetadata(ValueChanged));
            
            public object Value
            {
                get { return GetValue(ValueProperty); }
                set { SetValue(ValueProperty, value); }
            }
            #endregion

            /// <summary>
            /// The change callback does nothing; Value only stores whatever a binding pushes into
            /// it.
            /// </summary>
            private static void ValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
            {
            }
        }

        #endregion
    }
}
