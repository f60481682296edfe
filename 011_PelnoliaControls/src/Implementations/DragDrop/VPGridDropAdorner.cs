/*
 * Draws a horizontal marker line over a UIElement for drag and drop. The constructor adds the
 * adorner to the element's adorner layer at once. UpdatePositionAndWidth moves the line and asks
 * the layer to redraw it. Remove takes the adorner off the layer and Attach puts it back, so the
 * same instance is reused.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pelnolia.Controls.Implementations.DragDrop
{
    public class VPGridDropAdorner : Adorner
    {
        private readonly AdornerLayer _adornerLayer;
        private readonly Pen _drawingPen;
        private double _drawingWidth;
        private Point _position;

        public VPGridDropAdorner(UIElement adornedElement, SolidColorBrush brush, int thickness)
            : base(adornedElement)
        {
            _adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            _adornerLayer.Add(this);
            _drawingPen = new Pen(brush, thickness);
            // Hit testing is off, so mouse and drag events reach the element beneath instead of
            // the line.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            //Ein Strich wird gezeichnet
            drawingContext.DrawLine(_drawingPen, new Point(0, _position.Y), new Point(_drawingWidth, _position.Y));
        }

        /// <summary>
        /// Setzt die Position neu und zeichnet erneut
        /// </summary>
        /// <param name="relativePosition"></param>
        /// <param name="width"></param>
        public void UpdatePositionAndWidth(Point relativePosition, double width)
        {
            _drawingWidth = width;
            _position = relativePosition;
            _adornerLayer?.Update(AdornedElement);
        }

        /// <summary>
        /// Falls noch nicht vorhanden, wieder anhängen
        /// </summary>
        public void Attach()
        {
            var adorners = _adornerLayer.GetAdorners(AdornedElement);
            // GetAdorners returns null when the element has no adorners. The Contains check stops
            // Attach from adding this adorner twice.
            if (adorners == null || !adorners.Contains(this))
            {
                _adornerLayer.Add(this);
            }
        }

        public void Remove()
        {
            _adornerLayer.Remove(this);
        }
    }
}
