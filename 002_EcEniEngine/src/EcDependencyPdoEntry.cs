namespace EcEniEngine
{
    /// <summary>
    /// A PDO entry and its bit offset in the process image.
    /// </summary>
    public class EcDependencyPdoEntry
    {
        public EcDependencyPdoEntry(EcInfoPdoEntry information)
        {
            Information = information;
            information.Dependency = this;
        }

        public EcInfoPdoEntry Information { get; private set; }

        /// <summary>
        /// Bit offset in the input or output process image.
        /// </summary>
        public uint BitOffs { get; set; }
    }
}
