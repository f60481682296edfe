namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002 {
	using System;
	
	
	/// <summary>
	/// Supportted port functions as interpreted in Profinet DCP-Sdb2002
	/// </summary>
	[Flags]
	internal enum EVPPortPartnerPortId
	{
		/// <summary> No information received from partner port </summary>
		PartnerPortToAnyDevice = 0x00,
		/// <summary> Received information of the partner port </summary>
		PartnerPortToDefinedDevice = 0x01,
	}
}
