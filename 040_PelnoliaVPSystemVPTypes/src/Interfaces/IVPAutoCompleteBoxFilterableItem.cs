/*
 * An item in an auto-complete list that can be matched by a filter mask or an alternate mask and
 * that must be disposed.
 */
using System;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    public interface IVPAutoCompleteBoxFilterableItem : IDisposable
    {
        string FilterMask { get; }
        string FilterMaskAlternate { get; }
        bool IsSelectable { get; }
        bool IsRemoved { get; }
    }
}
