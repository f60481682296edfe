/*
 * A scroll viewer that takes the workspace embedded style when the application defines it and
 * exposes scrolling to view models. Two command properties receive scroll changes and mouse wheel
 * deltas, and two offset properties move the viewer to values that are bound to them. A flag set
 * by the key handlers decides whether a wheel event used by the command still scrolls the viewer
 * itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Themes;
using Pelnolia.Controls.Implementations;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Controls
{
    /// <seealso cref="System.Windows.Controls.ScrollViewer" />
    public class CVPScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty ScrollChangedCommandProperty =
            DependencyProperty.Register("ScrollChangedCommand", typeof(VPDelegateCommand<ScrollChangedEventArgs>),
                typeof(CVPScrollViewer));

        public CVPScrollViewer()
        {
            // If the resource key is not found, the default ScrollViewer style stays in place.
            object resource = Application.Current.TryFindResource(SharedResourceKeys.WorkspaceEmbeddedScrollViewerStyleKey);
            if (resource != null)
            {
                Style = (Style)resource;
            }
        }

        public VPDelegateCommand<ScrollChangedEventArgs> ScrollChangedCommand
        {
            get { return (VPDelegateCommand<ScrollChangedEventArgs>) GetValue(ScrollChangedCommandProperty); }
            set { SetValue(ScrollChangedCommandProperty, value); }
        }

        public static readonly DependencyProperty MouseWheelChangedCommandProperty =
            DependencyProperty.Register("MouseWheelChangedCommand", typeof(VPDelegateCommand<VPMouseWheelChangedArg>),
                typeof(CVPScrollViewer));

        public VPDelegateCommand<VPMouseWheelChangedArg> MouseWheelChangedCommand
        {
            get { return (VPDelegateCommand<VPMouseWheelChangedArg>)GetValue(MouseWheelChangedCommandProperty); }
            set { SetValue(MouseWheelChangedCommandProperty, value); }
        }

        /// <summary>
        /// Changes flow one way: setting this value scrolls the viewer through the callback, while
        /// scrolling by the user does not write back into this property.
        /// </summary>
        public static readonly DependencyProperty ScrollVerticalOffsetProperty = DependencyProperty.Register("ScrollVerticalOffset", 
            typeof(double), typeof(CVPScrollViewer), new FrameworkPropertyMetadata(0.0, OnDpVerticalOffsetChanged));

        public double ScrollVerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(ScrollVerticalOffsetProperty, value);}
        }

        /// <summary>
        /// The callback fires only when the value changes, so setting the same offset twice, for
        /// example 100 and then 100, scrolls only once.
        /// </summary>
        static void OnDpVerticalOffsetChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            CVPScrollViewer self = (CVPScrollViewer)target;
            double val = (double)e.NewValue;
            self.ScrollToVerticalOffset(val);
        }

        public static readonly DependencyProperty ScrollHorizontalOffsetProperty = DependencyProperty.Register("ScrollHorizontalOffset", 
            typeof(double), typeof(CVPScrollViewer), new FrameworkPropertyMetadata(0.0, OnDpHorizontalOffsetChanged));

        public double ScrollHorizontalOffset
        {
            get { return (double)GetValue(ScrollHorizontalOffsetProperty); }
            set { SetValue(ScrollHorizontalOffsetProperty, value); }
        }

        static void OnDpHorizontalOffsetChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            CVPScrollViewer self = (CVPScrollViewer)target;
            double val = (double)e.NewValue;
            self.ScrollToHorizontalOffset(val);
        }

        /// <summary>
        /// This is true only while the most recent key down was a Ctrl key, and any key up clears
        /// it.
        /// </summary>
        private bool _isCtrlPressed = false;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            _isCtrlPressed = (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl);
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            _isCtrlPressed = false;
            base.OnPreviewKeyUp(e);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Without a bound command, the wheel scrolls as usual.
            if(MouseWheelChangedCommand == null)
            {
                base.OnPreviewMouseWheel(e);
                return;
            }

            VPMouseWheelChangedArg eInfo = new VPMouseWheelChangedArg(this, e.Delta);
            
            if (MouseWheelChangedCommand.CanExecute(eInfo))
            {
                MouseWheelChangedCommand.Execute(eInfo);
                // Marking the preview event handled stops the bubbling wheel event from scrolling
                // the viewer, so the command replaces normal scrolling; while Ctrl is held the
                // event stays unhandled and the viewer scrolls as well.
                e.Handled = !_isCtrlPressed;
            }
            base.OnPreviewMouseWheel(e);
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            // The base call runs first, so the ScrollChanged event is raised before the command
            // executes.
            base.OnScrollChanged(e);
            if (ScrollChangedCommand == null)
            {
                return;
            }

            if (ScrollChangedCommand.CanExecute(e))
            {
                ScrollChangedCommand.Execute(e);
            }
        }
    }
}
