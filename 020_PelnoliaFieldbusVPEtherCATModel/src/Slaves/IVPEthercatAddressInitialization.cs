namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    /// <summary>
    /// Defines a method to init addresses of a controller based EtherCAT Slave
    /// </summary>
    public interface IVPEthercatAddressInitialization
    {
        /// <summary>
        /// Inits the address values.
        /// </summary>
        void InitAddressValues();
    }
}
