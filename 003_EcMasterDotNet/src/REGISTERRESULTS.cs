namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_REGISTERRESULTS; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// The process image pointers stay on the native side; the sizes are in bytes.
    /// </summary>
    public class REGISTERRESULTS
    {
        public uint dwClntId;
        public uint dwPDInSize;
        public uint dwPDOutSize;
    }
}
