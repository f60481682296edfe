namespace EcEniEngine
{
    /// <summary>
    /// A user defined name for bits of a PDO entry (predefined process variable).
    /// </summary>
    public class EcConfigVariableAlias
    {
        public uint PdoIndex { get; set; }
        public uint PdoEntryIndex { get; set; }
        public uint PdoEntrySubIndex { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Bit offset in the process image, or within the PDO entry when IsRelativeOffset is set.
        /// </summary>
        public uint BitOffset { get; set; }
        public uint BitSize { get; set; }
        public string DataType { get; set; }
        public bool IsOutput { get; set; }
        public bool IsRelativeOffset { get; set; }
    }
}
