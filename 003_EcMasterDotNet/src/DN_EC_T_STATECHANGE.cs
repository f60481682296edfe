namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_STATECHANGE; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Data of the STATECHANGED notification.
    /// </summary>
    public class DN_EC_T_STATECHANGE
    {
        public DN_EC_T_STATE oldState;
        public DN_EC_T_STATE newState;
    }
}
