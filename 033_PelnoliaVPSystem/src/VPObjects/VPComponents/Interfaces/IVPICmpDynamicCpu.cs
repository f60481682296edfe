/*
 * Declares a CPU component whose elements can be added from item data objects or removed, and
 * which publishes change tuples.
 */
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using System;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    public interface IVPICmpDynamicCpu : ICmpCpu, IObservable<Tuple<object, EVPObjectAction, EventArgs>>
    {
        IVPElement AddElement(IVPItemDataObject element);
        bool RemoveElement(IVPElement element);
    }
}
