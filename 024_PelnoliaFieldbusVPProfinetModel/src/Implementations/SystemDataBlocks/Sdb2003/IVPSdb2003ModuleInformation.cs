namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
	/// <summary>
	/// Module information sdb entry containing all information about a submodule
	/// </summary>
	public interface IVPSdb2003ModuleInformation
	{
		/// <summary> If this type <b>2004.0x12</b> the Offset is to Parameter Block 2004.0x15, if ModuleInformationTpye <b>2004.0x13</b> it is the size of Parameter Block 2004.0x15</summary>
		bool OffsetToParmetersInParameterBlockZero { get; set; }

		/// <summary>
		/// Where this submodule's parameters start in the parameter block. The entry type decides
		/// whether it is an offset or a block size, as described on the flag above.
		/// </summary>
		ushort ParameterOffsetInParameterBlock { get; set; }

		/// <summary> Field as part of <see cref="IVPSdb2003ModuleInformation"/> </summary>
		ushort ParamExtOffsetEntry { get; }

		/// <summary> Same for all submodules spanning one PDEV. </summary>
		ushort ParamExtOffsetIndex { get; set; }

		/// <summary> Field as part of <see cref="IVPSdb2003ModuleInformation"/> </summary>
		ushort ParameterOffsetInParameterExtensionBlock { get; set; }

		/// <summary> Length in bytes </summary>
		ushort InfoLength { get; set; }

		/// <summary> Process data starting address in the frame of the sending device </summary>
		ushort IoAddress { get; set; }

		/// <summary>  Byte offset from the end of the PNIO services header to the corresponding data area within the frame. Must be 0 if ModuleInformationType = 0x13, must be != 0  with ModuleInformationType = 0x12 <list type="bullet">equals <see cref="IVPSdb2003ModuleInformation.FrameOffsetPsCs"/> -> if submodule does not supply process data</list></summary>
		ushort FrameOffsetEnd { get; set; }

		/// <summary> Byte offset from the end of the PNIO services header to the corresponding data area of a submodule within the frame. Only valid with Process Data and setting <b>2004.0x12</b></summary>
		ushort FrameOffsetPsCs { get; set; }

		/// <summary> Length in bytes of the process data (submodule input plus submodule output) </summary>
		ushort DataLength { get; set; }

		/// <summary> Length of the process data (submodule input plus submodule output) + DiagnosticInformation</summary>
		ushort DataLength2 { get; set; }

		/// <summary> Slot number </summary>
		ushort SlotNumber { get; set; }

		/// <summary> Subslot number </summary>
		ushort SubSlotNumber { get; set; }

		/// <summary> Diagnostic address </summary>
		ushort DiagnosticAddress { get; set; }
		
		/// <summary> <b>0x01</b> Module does not match the value in dacp, but may be replaced by it.<br></br><b>0x02</b>Module matches value in dcp. <br></br> IoController not allowed to use another module.<b>0x03</b> No module at this submodule (data = 0)</summary>
		ushort Const01 { get; set; }

		/// <summary> Static data <b>0x800</b> </summary>
		ushort Const02 { get; set; }

		/// <summary> Always <b>0x00</b></summary>
		ushort Const03 { get; set; }

		/// <summary> Input Part information of the submodule <b>ioDataCR</b>: 00-nonio, <br></br>01-in <br></br> 10-out <br></br> 11-inout<br></br> <b>Alarm-CR:</b> 01-PPM <br></br>10-CPM <br></br> 11-CPMOPPM </summary>
		ushort IoType01 { get; set; }

		/// <summary> Output Part information of the submodule <b>ioDataCR</b>: 00-nonio, <br></br>01-in <br></br> 10-out <br></br> 11-inout<br></br> <b>Alarm-CR:</b> 01-PPM <br></br>10-CPM <br></br> 11-CPMOPPM </summary>
		ushort IoType02 { get; set; }

		/// <summary> Transfer Product Access region - Is always 0 in a StandardController/Device, tpaRegion is only available in an iDevice or Controller which is available in an iDevice</summary>
		byte TpaNoProfinet { get; set; }

		/// <summary> Contains the modulide and submodulide of the selected Module/Submodule of the module compared by VendorId + DeviceId + Version + Revision + OrderNumber</summary>
		ushort SlotIdentifier01 { get; set; }

		/// <summary> Contains the modulide of the selected Module/Submodule of the module compared by VendorId + DeviceId + Version + Revision + OrderNumber</summary>
		ushort SlotIdentifier02 { get; set; }

		/// <summary> Complete submodule information internal serialization</summary>
		byte[] InfoStream { get; set; }
	}
}
