/*
 * Flags for where a drop lands relative to its target item. None is -1, so all of its bits are
 * set, and None.HasFlag is true for any flag.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement.DragDropManagement
{
    [Flags]
    public enum EVPRelativeInsertPosition
    {
        None = -1,
        BeforeTargetItem = 1,
        AfterTargetItem = 2,
        TargetItemCenter = 4
    }
}
