using Pelnolia.S7System.S7Code.Graphical;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
	/// <summary>
	/// Exposes a block's networks and symbol table so they can be monitored.
	/// </summary>
	public interface IVPCodeUnitMonitoringExtension :  IVPS7Block,
        IVPItemUIOwner
    {
        /// <summary>
        /// Gets a list of networks assigned to this symbol table codeUnit.
        /// </summary>
        IVPS7CodeNetworks GetNetworks { get; }
        
        #region IVPCodeUnitMonitoringExtension Member

        /// <summary>
        /// Gets the symbol table.
        /// </summary>
        /// <value>The symbol table.</value>
        IVPCodeUnitInterface GetSymbolTable { get; }
        #endregion

        #region IVPConsistencyMemberBlock Member

        /// <summary>
        /// Returns the monitoring source name of this item.
        /// </summary>
        string MonitoringSourceName { get; }
        #endregion
    }
}
