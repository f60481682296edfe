namespace Pelnolia.VPSystem.VPObjects.Bus
{
    /// <summary>
    /// Describes the bus type of a component.
    /// </summary>
    public enum EVPBusType
    {
        /// <summary>
        /// VBus.
        /// </summary>
        Vbus = 0,

        /// <summary>
        /// SLIO bus.
        /// </summary>
        Sliobus = 1,

        /// <summary>
        /// Unknown bus.
        /// </summary>
        Unknown = 2,

        /// <summary>
        /// PROFIBUS.
        /// </summary>
        Profibus = 3,

        /// <summary>
        /// PROFINET.
        /// </summary>
        Profinet = 4,

        /// <summary>
        /// EtherCAT.
        /// </summary>
        Ethercat = 5,

        // Names the S7 configuration uses for the CPU's backplane bus, on which the CPU is master
        // and the modules are slaves.
        CPU = Vbus,
        MasterSlave = Vbus,
    }
}
