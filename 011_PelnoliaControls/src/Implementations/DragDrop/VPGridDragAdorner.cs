/*
 * Adorner that follows the pointer during a grid row drag and shows what is being dragged. The
 * row-list constructor builds its own content: nothing for an empty list, a bitmap snapshot of the
 * row's control for a single row, and text such as "3 Items" for several rows. The other
 * constructor shows caller-supplied data through a caller-supplied template. Both constructors add
 * the adorner to the layer at once and turn off hit testing, so the adorner does not intercept hit
 * tests meant for elements underneath. UpdatePosition stores the offset that GetDesiredTransform
 * applies, and Attach and Remove put the adorner back on the layer or take it off.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Automation;
using System.Collections;
using Infragistics.Controls.Grids;

namespace Pelnolia.Controls.Implementations.DragDrop
{
    public class VPGridDragAdorner : Adorner
    {
        private readonly AdornerLayer _adornerLayer;
        private readonly ContentPresenter _contentPresenter;
        /// <summary>
        /// Last pointer position plus a 20,20 offset; applied as a translation in
        /// GetDesiredTransform.
        /// </summary>
        private Point _position;

        public VPGridDragAdorner(UIElement adornedElement, AdornerLayer adornerLayer, IList<Row> rows)
            : base(adornedElement)
        {
            _adornerLayer = adornerLayer;
            _adornerLayer.Add(this);

            _contentPresenter = new ContentPresenter();
            if (rows != null)
            {
                // A null list leaves the presenter without content; an empty list shows an empty
                // string.
                if (rows.Count == 0)
                {
                    _contentPresenter.Content = "";
                }
                else if (rows.Count == 1)
                {
                    BitmapSource rowScreenCapture = BrushFromVisual(rows.First().Control);
                    // A control with empty or zero-size bounds yields null here, and then nothing
                    // is shown.
                    if (rowScreenCapture != null)
                    {
                        FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
                        image.SetValue(Image.SourceProperty, rowScreenCapture);
                        image.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
                        image.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.HighQuality);

                        // The bitmap is rendered at 96 DPI, so its size in device-independent
                        // units equals its pixel size and the image is shown 1:1.
                        image.SetValue(FrameworkElement.WidthProperty, rowScreenCapture.Width);
                        image.SetValue(FrameworkElement.HeightProperty, rowScreenCapture.Height);
                        image.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                        image.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);

                        _contentPresenter.ContentTemplate = new DataTemplate { VisualTree = image };
                    }
                }
                else
                {
                    _contentPresenter.Content = $"{rows.Count} Items";
                }
            }

            AddVisualChild(_contentPresenter);
            // Keeps the adorner out of hit testing so it does not take the pointer from the
            // elements below during the drag.
            IsHitTestVisible = false;

        }

        public VPGridDragAdorner(UIElement adornedElement, AdornerLayer adornerLayer, IEnumerable data, DataTemplate dragIndicatorTemplate) : base(adornedElement)
        {
            AutomationProperties.SetAutomationId(this, "GridDragAdorner");

            _adornerLayer = adornerLayer;
            _adornerLayer.Add(this);

            _contentPresenter = new ContentPresenter()
            {
                Content = data,
                ContentTemplate = dragIndicatorTemplate
            };

            AddVisualChild(_contentPresenter);
            IsHitTestVisible = false;
        }

        /// <summary>
        /// The presenter is the only child; GetVisualChild returns it for any index.
        /// </summary>
        protected override int VisualChildrenCount { get { return 1; } }


        /// <summary>
        /// Measure and arrange simply follow the presenter's desired size.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _contentPresenter.Measure(constraint);
            return _contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index) { return _contentPresenter; }

        /// <summary>
        /// Pointer (100, 50) gives a translation of (120, 70). Updating the layer makes it ask for
        /// the new transform.
        /// </summary>
        public void UpdatePosition(Point relativePosition)
        {
            _position = relativePosition;
            _position.Offset(20, 20);

            _adornerLayer?.Update(AdornedElement);
        }

        /// <summary>
        /// The base transform is kept first and the translation is added after it.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            GeneralTransform baseTransform = base.GetDesiredTransform(transform);
            if (baseTransform != null)
            {
                result.Children.Add(baseTransform);
            }

            result.Children.Add(new TranslateTransform(_position.X, _position.Y));
            return result;
        }

        /// <summary>
        /// The constructors already add the adorner; the check avoids adding it twice when
        /// re-attaching.
        /// </summary>
        public void Attach()
        {
            Adorner[] adorners = _adornerLayer.GetAdorners(AdornedElement);
            if (adorners == null || !adorners.Contains(this))
            {
                _adornerLayer.Add(this);
            }
        }

        public void Remove()
        {
            _adornerLayer.Remove(this);
        }

        /// <summary>
        /// Snapshots a visual into a bitmap by painting it through a VisualBrush into a
        /// DrawingVisual sized to its descendant bounds. Sizes round up, so bounds of 120.4 by 20.2
        /// give a 121 by 21 pixel bitmap at 96 DPI. Null input or empty or zero bounds return null.
        /// </summary>
        private static BitmapSource BrushFromVisual(Visual visual)
        {
            if (visual == null)
            {
                return null;
            }

            Rect bounds = VisualTreeHelper.GetDescendantBounds(visual);
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return null;
            }

            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)System.Math.Ceiling(bounds.Width),
                (int)System.Math.Ceiling(bounds.Height),
                96,
                96,
                PixelFormats.Pbgra32);

            DrawingVisual visualCopy = new DrawingVisual();
            using (DrawingContext context = visualCopy.RenderOpen())
            {
                VisualBrush b = new VisualBrush(visual);
                context.DrawRectangle(b, null, new Rect(default(Point), bounds.Size));
            }

            bitmap.Render(visualCopy);

            return bitmap;
        }
    }
}
