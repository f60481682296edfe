/*
 * Delegate whose boolean result says whether search on the block may reset.
 */
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.S7Block.Search
{
    public delegate bool VPCanResetEventHandler(object sender, IVPSearchableBlock block);
}
