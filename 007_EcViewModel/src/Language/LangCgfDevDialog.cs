namespace EcViewModel
{
    /// <summary>
    /// Text ids of the port texts of the slave configuration (this build's own numbers).
    /// </summary>
    public enum LangCgfDevDialog
    {
        PortNameA = 95201,
        PortNameB,
        PortNameC,
        PortNameD,
        PortNameE,
        PortDetached,
        PortDisabled,
        PortOpenConfiguration,
        PortEbus,
        PortFastEbus,
        PortFo,
        PortMii
    }
}
