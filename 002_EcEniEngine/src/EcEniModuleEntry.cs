namespace EcEniEngine
{
    /// <summary>
    /// A module that can be put into a slot, shown with the module class it belongs to.
    /// </summary>
    public class EcEniModuleEntry
    {
        public EcEniModuleEntry(EcInfoModule moduleType, EcInfoSlot.ModuleClass moduleClass)
        {
            ModuleType = moduleType;
            ModuleClass = moduleClass;
        }

        public EcInfoModule ModuleType { get; private set; }
        public EcInfoSlot.ModuleClass ModuleClass { get; private set; }

        public string Name
        {
            get { return ModuleType == null ? null : ModuleType.Name ?? ModuleType.Type; }
        }

        /// <summary>
        /// Order designation of the module (ESI Module/Type).
        /// </summary>
        public string Description
        {
            get { return ModuleType == null ? null : ModuleType.Type; }
        }

        public byte[] ImageData
        {
            get { return ModuleType != null && ModuleType.ImageData != null ? ModuleType.ImageData : ModuleClassImageData; }
        }

        public byte[] ModuleClassImageData
        {
            get { return ModuleClass == null ? null : ModuleClass.ImageData; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
