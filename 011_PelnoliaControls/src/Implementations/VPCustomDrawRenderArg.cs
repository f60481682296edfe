/*
 * Gives a custom render handler the content being drawn and its DrawingContext, with a Handled
 * flag the handler may set.
 */
using System.Windows.Media;

namespace Pelnolia.Controls.Implementations
{
    public class VPCustomDrawRenderArg
    {
        public CVPCustomDrawingContent Source { get; private set; }
        public DrawingContext Context { get; private set; }
        public bool Handled { get; set; }

        public VPCustomDrawRenderArg(CVPCustomDrawingContent source, DrawingContext context)
        {
            Source = source;
            Context = context;
        }
    }
}
