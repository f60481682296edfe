namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_SLAVE_UNEXPECTED_STATE_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Data of the SLAVE_UNEXPECTED_STATE notification.
    /// </summary>
    public class DN_EC_T_SLAVE_UNEXPECTED_STATE_DESC
    {
        public DN_EC_T_SLAVE_PROP SlaveProp;
        public DN_EC_T_STATE curState;
        public DN_EC_T_STATE expState;
    }
}
