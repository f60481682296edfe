namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// Enumeration which defines the device catalog type in the catalog
    /// </summary>
    public enum EVPExternalCatalogItemManagerType
    {
        /// <summary>
        /// Device description file formats of external catalogs. Unknown is the last member, not
        /// the zero default.
        /// </summary>
        GSD,

        ESI,
        
        GSDML,
        
        EDS,

        Unknown,

        /// <summary>
        /// Manager whose catalog entries are data templates (GSD file manager).
        /// </summary>
        DataTemplate,
    }
}
