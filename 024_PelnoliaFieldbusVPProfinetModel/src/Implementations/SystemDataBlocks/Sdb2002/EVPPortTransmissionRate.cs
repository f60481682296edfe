namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002 {
	using System;
	
	
	/// <summary>
	/// Supportted port functions as interpreted in Profinet DCP-Sdb2002
	/// </summary>
	[Flags]
	internal enum EVPPortTransmissionRate
	{		
        /// <summary> Port supports Transmission Rate Half Duplex 10 MBits </summary>
		TransmissionRateHalfDuplex10MbitPerSecond = 0x0000,
        
        /// <summary> Port supports Transmission Rate Full Duplex 10 MBits </summary>
		TransmissionRateFullDuplex10MbitPerSecond = 0x0001,
        
        /// <summary> Port supports Transmission Rate Full Duplex 100 MBits </summary>
		TransmissionRateFullDuplex100MbitPerSecond = 0x0002,
        
        /// <summary> Port supports Transmission Rate Half Duplex 100 MBits </summary>
		TransmissionRateHalfDuplex100MbitPerSecond = 0x0003,
        
        /// <summary> Port supports Transmission Rate Automatic</summary>
		TransmissionRateAutomatic = 0x0004,
        
        /// <summary> Port does not support Duplex setting/ or speed settings</summary>
	    TransmissionRateNotSupported = 0x0005
	}
}
