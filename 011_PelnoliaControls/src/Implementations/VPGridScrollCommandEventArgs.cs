/*
 * Event data pairing the CVPGrid that scrolled with the scroll event arguments it raised.
 */
using System.Windows.Controls.Primitives;

namespace Pelnolia.Controls.Implementations
{
    public class VPGridScrollCommandEventArgs
    {

        public ScrollEventArgs ScrollInfo { get; private set; }
        public CVPGrid Grid { get; private set; }

        public VPGridScrollCommandEventArgs(CVPGrid source, ScrollEventArgs args)
        {
            Grid = source;
            ScrollInfo = args;
        }
    }
}
