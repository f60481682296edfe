namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_DCM_CONFIG; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Only the mode is set from managed code; the controller blocks go over with their defaults.
    /// </summary>
    public class DN_EC_T_DCM_CONFIG
    {
        public DN_EC_T_DCM_MODE eMode;
    }
}
