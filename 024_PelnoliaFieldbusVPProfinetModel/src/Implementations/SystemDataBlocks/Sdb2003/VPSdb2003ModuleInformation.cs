namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// One submodule entry of the SDB 2003 module information block.
    /// </summary>
    internal class VPSdb2003ModuleInformation : IVPSdb2003ModuleInformation
    {
        public bool OffsetToParmetersInParameterBlockZero { get; set; }

        public ushort ParameterOffsetInParameterBlock { get; set; }

        /// <summary>
        /// Offset of the submodule's parameter extension that ParamExtOffsetIndex selects among
        /// the offsets of its model object.
        /// </summary>
        public ushort ParamExtOffsetEntry => HasParameterExtOffsetEntries ? (ushort)ModelObject.ParameterExtensionOffsets[ParamExtOffsetIndex] : (ushort)0;

        /// <summary> True when the model object holds an extension offset for ParamExtOffsetIndex. </summary>
        public bool HasParameterExtOffsetEntries => ModelObject?.ParameterExtensionOffsets != null && ModelObject.ParameterExtensionOffsets.Count > ParamExtOffsetIndex;

        public ushort ParamExtOffsetIndex { get; set; }

        public ushort ParameterOffsetInParameterExtensionBlock { get; set; }

        public ushort InfoLength { get; set; }

        public ushort IoAddress { get; set; }

        public ushort FrameOffsetEnd { get; set; }

        public ushort FrameOffsetPsCs { get; set; }

        public ushort DataLength { get; set; }

        public ushort DataLength2 { get; set; }

        public ushort SlotNumber { get; set; }

        public ushort SubSlotNumber { get; set; }

        public ushort DiagnosticAddress { get; set; }

        public ushort Const01 { get; set; }

        public ushort Const02 { get; set; } = 0x0800;

        public ushort Const03 { get; set; }

        public ushort IoType01 { get; set; }

        public ushort IoType02 { get; set; }

        /// <summary> Alarm OB byte of the entry. </summary>
        public byte AlarmOb { get; set; }

        public byte TpaNoProfinet { get; set; }

        public ushort SlotIdentifier01 { get; set; }

        public ushort SlotIdentifier02 { get; set; }

        public byte[] InfoStream { get; set; }

        /// <summary> Device, submodule or port the entry was built from. </summary>
        public IVPPnConfigDataItem ModelObject { get; set; }
    }
}
