using System.Collections;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.Consistency;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// A function block code unit, with block status settings, monitoring and sub-item support.
    /// </summary>
    public interface IVPCodeUnitFb : IVPCodeUnit,
        IVPS7BlockMonitoringOwner,
        IVPS7BlockStatusSettingsProvider,
        IVPCodeUnitSubItemExtension        
    {
        /// <summary>
        /// Gets all DB codeunit which are currently (multi instance) in use for this FB codeunit.
        /// </summary>
        IEnumerable<IVPCodeUnit> DatablockInstances{ get; }
    }
}
