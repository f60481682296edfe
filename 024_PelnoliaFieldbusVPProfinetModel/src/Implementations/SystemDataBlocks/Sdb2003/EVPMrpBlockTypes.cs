/*
 * Internal MRP record block type codes: three for interface data and one for port adjust data.
 */
using System;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
	/// <summary> MRP record block types </summary>
	[Serializable]
	[Flags]
	internal enum EVPMrpBlockTypes
	{
		PdInterfaceMrpDataReal = 0x8050,
		PdInterfaceMrpDataCheck = 0x8051,
		PdInterfaceMrpDataAdjust = 0x8052,
		PdPortMrpDataAdjust = 0x8053,
	}
}
