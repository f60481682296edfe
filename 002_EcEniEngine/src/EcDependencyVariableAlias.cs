namespace EcEniEngine
{
    /// <summary>
    /// A user defined process variable placed in the process image.
    /// </summary>
    public class EcDependencyVariableAlias
    {
        public EcDependencyVariableAlias(EcConfigVariableAlias information)
        {
            Information = information;
        }

        public EcConfigVariableAlias Information { get; private set; }

        /// <summary>
        /// Full name: slave name and alias name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Bit offset in the process image.
        /// </summary>
        public uint Offset { get; set; }
    }
}
