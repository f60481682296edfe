namespace EcViewModel
{
    /// <summary>
    /// How the slave tree shows the bus: following the topology, or as one flat list.
    /// </summary>
    public enum ETreeStyle
    {
        EClassicMode,
        EFlatMode
    }
}
