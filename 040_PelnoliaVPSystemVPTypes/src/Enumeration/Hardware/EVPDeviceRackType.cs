/*
 * Rack structure kinds, numbered implicitly 0 to 7, followed by more names and further kinds with
 * values 8 to 12.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.Hardware
{
    public enum EVPDeviceRackType
    {
        Unknown = 0,
        VBusStructure,
        Speed7BusStructure,
        SlioBusStructure,
        VBus200VStructure,
        GsdBusStructure,
        EsiBusStructure,
        GsdmlBusStructure,

        // Rack types of the single device kinds.
        Type300Structur = VBusStructure,
        /// <summary>
        /// CPU200, Slio, VIPAGSDMLDEVICE and EthercatValue are second names only, as CPU200 equals
        /// VBus200VStructure, 4.
        /// </summary>
        CPU200 = VBus200VStructure,
        Slio = SlioBusStructure,
        VIPAGSDMLDEVICE = GsdmlBusStructure,
        EthercatValue = EsiBusStructure,
        /// <summary>
        /// New values start here at 8; Centralized is a second name for this value, and the kinds
        /// below count on to 12.
        /// </summary>
        DefaultControllerRack = 8,
        Centralized = DefaultControllerRack,
        CPUSlio = 9,
        TopHatRailDevice = 10,
        DriveRack = 11,
        UserDefinedFlexible = 12
    }
}
