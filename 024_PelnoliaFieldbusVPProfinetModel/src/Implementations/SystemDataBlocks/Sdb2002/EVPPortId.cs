namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002 {
	using System;
	
	
	/// <summary>
	/// Porttypes as interpreted in Profinet DCP-Sdb2002
	/// </summary>
	[Flags]
	internal enum EVPPortId
	{
		
		/// <summary>
		/// Port identifiers written into the binary data. The values are identifiers, not
		/// combinable flags, despite the Flags attribute.
		/// </summary>
		Port_1 = 0x8101,

        Port_2 = 0x8102,

		Port_3 = 0x8103,

		Port_1_1 = 0x8001,

		Port_2_1 = 0x8002,

		Port_3_1 = 0x8003
	}
}
