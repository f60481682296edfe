namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
	/// <summary> Interface describes a sdb block binary stream </summary>
	internal interface IVPSdb2003BlockBinary
	{
		/// <summary> The length of sdb block in bytes  </summary>
		ushort BlockLength { get; set; }

		/// <summary> The length in bytes ParameterRecorddata (starting from parameter index) </summary>
		ushort ParameterLength { get; set; }

		/// <summary> The parameter index in the submodule table </summary>
		ushort ParameterIndex { get; set; }

		/// <summary> The Stream which contains the parameter bytes  </summary>
		byte[] ParameterStream { get; set; }
	}
}
