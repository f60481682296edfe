namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_ATEMRAS_T_CONNOTIFYDESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Data of the RAS CONNECTION notification; dwCause is an ECError value.
    /// </summary>
    public class DN_ATEMRAS_T_CONNOTIFYDESC
    {
        public uint dwCause;
        public uint dwCookie;
    }
}
