/*
 * A cam configuration element in the motion-control area. Besides the UI-owner, element,
 * event-cache, exchange and observable contracts, it carries a settable motion control setup and a
 * Compile method.
 */
using System;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPElements.MotionControl;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public interface IVPMcCamConfiguration : IVPItemUIOwner, IVPElement, IVPGlobalEventCacheOwner, IVPExchangeable, IObservable<EVPObjectAction>
    {
        MotionControl.IVPMotionControlSetup MotionControlSetup { get; set; }

        /// <summary>
        /// isRecompile marks a repeated compile; the bool result is the only outcome the signature
        /// reports.
        /// </summary>
        bool Compile(bool isRecompile);
    }
}
