/*
 * The visualisation that holds HMI displays, exposed as two sequences, HmiDisplays and
 * AllHmiDisplays. It takes part in command handling as a command executer, a commands provider and
 * a command-execute provider. It also supports exchange, event caching, object-action observation
 * and disposal.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    /// <summary>
    /// Interface for Class represents a VPHmiVisualisation
    /// </summary>
    public interface IVPHmiVisualisation : IVPElement, IVPGlobalEventCacheOwner, IObservable<EVPObjectAction>, IVPExchangeable, IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IDisposable
    {
        IEnumerable<IVPHmiDisplay> HmiDisplays { get; }
        /// <summary>
        /// Separate from HmiDisplays; IVPHmiDisplay declares its own HmiDisplays sequence as well.
        /// </summary>
        IEnumerable<IVPHmiDisplay> AllHmiDisplays { get; }
    }
}
