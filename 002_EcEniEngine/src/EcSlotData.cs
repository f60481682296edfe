namespace EcEniEngine
{
    /// <summary>
    /// The module put into a slot and its name.
    /// </summary>
    public class EcSlotData
    {
        public string Name { get; set; }
        public EcEniModuleEntry ModuleEntry { get; set; }
    }
}
