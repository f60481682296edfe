namespace Pelnolia.VPSystem.VPTypes.Enumeration.Hardware
{
    public enum EVPDeviceRackType
    {
        /// <summary>
        /// Unknown is 0; rack structures follow implicitly from 1 to 7.
        /// </summary>
        Unknown = 0,
        VBusStructure,
        Speed7BusStructure,
        SlioBusStructure,
        VBus200VStructure,
        GsdBusStructure,
        EsiBusStructure,
        GsdmlBusStructure,
    }
}
