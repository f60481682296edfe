/*
 * Canvas that can report a desired size covering all of its positioned children. With AutoGrow
 * off, MeasureOverride returns the base Canvas result unchanged. With it on, each child is
 * measured without limits, and its Left and Top offsets are added to its desired width and height.
 * The largest right and bottom edges, enlarged by AdditionalViewAreaWidth and
 * AdditionalViewAreaHeight, become the reported size.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pelnolia.Controls
{
    public class CVPCanvas : Canvas
    {
        private bool _switch = true;

        /// <summary>
        /// Defaults to false, which keeps the plain Canvas measuring behaviour.
        /// </summary>
        public bool AutoGrow
        {
            get { return (bool)GetValue(AutoGrowProperty); }
            set { SetValue(AutoGrowProperty, value); }
        }
        public static readonly DependencyProperty AutoGrowProperty =
            DependencyProperty.Register("AutoGrow", typeof(bool), typeof(CVPCanvas), new PropertyMetadata(false));

        /// <summary>
        /// Extra space added below the lowest child edge when AutoGrow is on; defaults to 0.
        /// </summary>
        public int AdditionalViewAreaHeight
        {
            get { return (int)GetValue(AdditionalViewAreaHeightProperty); }
            set { SetValue(AdditionalViewAreaHeightProperty, value); }
        }
        public static readonly DependencyProperty AdditionalViewAreaWidthProperty =
            DependencyProperty.Register("AdditionalViewAreaWidth", typeof(int), typeof(CVPCanvas), new PropertyMetadata(0));

        /// <summary>
        /// Defines the additional view area width.
        /// </summary>
        public int AdditionalViewAreaWidth
        {
            get { return (int)GetValue(AdditionalViewAreaWidthProperty); }
            set { SetValue(AdditionalViewAreaWidthProperty, value); }
        }
        public static readonly DependencyProperty AdditionalViewAreaHeightProperty =
            DependencyProperty.Register("AdditionalViewAreaHeight", typeof(int), typeof(CVPCanvas), new PropertyMetadata(0));

        protected override Size MeasureOverride(Size constraint)
        {
            Size calcSize = base.MeasureOverride(constraint);
            if (!AutoGrow) return calcSize;

            // An infinite constraint lets each child report its full natural size rather than one
            // limited by the canvas.
            Size measureConstraint = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            double controlMaxHeight = 0.0;
            double controlMaxWidth = 0.0;

            // Any exception thrown while measuring ends the loop; the maxima found up to that
            // point are still used.
            try
            {
                foreach (UIElement child in InternalChildren)
                {
                    if (child == null) continue;

                    child.Measure(measureConstraint);

                    // Top and Left are offsets here, turned into bottom and right edges by adding
                    // the desired size below.
                    double controlHeight = Canvas.GetTop(child);
                    double controlWidth = Canvas.GetLeft(child);

                    // An unset attached position reads as NaN and is treated as 0, which matches
                    // where Canvas places such a child.
                    if (double.IsNaN(controlWidth)) controlWidth = 0;
                    if (double.IsNaN(controlHeight)) controlHeight = 0;

                    controlWidth += child.DesiredSize.Width;
                    controlHeight += child.DesiredSize.Height;

                    controlMaxWidth = controlMaxWidth < controlWidth ? controlWidth : controlMaxWidth;
                    controlMaxHeight = controlMaxHeight < controlHeight ? controlHeight : controlMaxHeight;
                }
            }
            catch (Exception) { }

            // Example: a child at Left 10 with desired width 50 ends at 60; with
            // AdditionalViewAreaWidth 20 the reported width is 80.
            controlMaxHeight += AdditionalViewAreaHeight;
            controlMaxWidth += AdditionalViewAreaWidth;

            return new Size() { Height = controlMaxHeight, Width = controlMaxWidth };
        }
    }
}
