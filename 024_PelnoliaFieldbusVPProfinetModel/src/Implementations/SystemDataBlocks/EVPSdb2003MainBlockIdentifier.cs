/*
 * Internal identifiers for the main SDB 2003 blocks, such as name of station, port parameter, MRP
 * and IO mode blocks. Each member maps one block kind to its numeric ID.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
	/// <summary>
	/// Sdb 2003 main block identifier information 
	/// </summary>
	internal enum EVPSdb2003MainBlockIdentifier
	{
		H1ParameterBlockId = 0x0B,
		NameOfStationBlockId = 0x0C,
		TimeSynchronisationBlockId = 0x13,
		PdevManagementDataBlockId = 0x19,
		PortParameter1BlockId = 0x14,
		PortParameter2BlockId = 0x15,
		MrpBlockBlockId = 0x1A,
		PnIoModeBlockId = 0xF1,
		FeaturesBlockId = 0xF3,
		LogicalAddrParameter = 0xF4,
	}
}
