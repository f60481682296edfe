/*
 * Declares the base contract for components. Each is an item with elements, on-board CP elements,
 * a caption and info strings, and a rack and slot position that can be reassigned. It publishes
 * object actions to observers, and Init prepares it.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    public interface IVPComponent: IVPItem, IVPGlobalEventCacheOwner, IVPExchangeable, IObservable<EVPObjectAction>
    {
        IEnumerable<IVPElement> Elements { get; }        
        void Init();
        bool HasConfiguration { get; }
        int SlotNumber { get; set; }
        int RackNumber { get; set; }
        string ModulShortInfo { get; }
        string ModulOrderInfo { get; }
        string Caption { get; }
        IEnumerable<IVPElementCp> OnBoardCps { get; }
    }
}
