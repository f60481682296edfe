namespace EcViewModel
{
    /// <summary>
    /// Text ids of the general slave configuration (this build's own numbers).
    /// </summary>
    public enum LangCfgSlaveGeneral
    {
        IdValueNotActive = 95301
    }
}
