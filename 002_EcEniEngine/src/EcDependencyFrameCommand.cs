namespace EcEniEngine
{
    /// <summary>
    /// A cyclic command of a master sync unit and the frame it is sent in.
    /// </summary>
    public class EcDependencyFrameCommand
    {
        public EcDependencyFrame Frame { get; set; }
        public EcDependencyCyclicCommand Command { get; set; }
    }
}
