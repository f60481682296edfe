namespace EcEniEngine
{
    /// <summary>
    /// A slave sync unit placed in a master sync unit: its bit offset in the process image
    /// (inputs and outputs of a slave sync unit start at the same offset).
    /// </summary>
    public class EcDependencySyncUnitPair
    {
        public EcDependencySyncUnit Su1 { get; set; }
        public uint Offset { get; set; }
        public uint BitLength { get; set; }
    }
}
