namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// Defines the external catalog type. The AWS core references also have catalog
    /// entries which based on the catalog entry file. Because there are three catalog
    /// types, so the enumeration enables the difference of e.g. components from device
    /// definitions.
    /// </summary>
    public enum EVPExternalCatalogType
    {
        /// <summary>
        /// Unknown - maybe there are more external catalog type e.g. hierarchy definition
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The client definition device
        /// </summary>
        Device = 1,

        /// <summary>
        /// A component definition device
        /// </summary>
        Component = 2,

        /// <summary>
        /// Sub modul, which is defined for use in device hierarchy.
        /// </summary>
        SubModules = 3,

        /// <summary>
        /// Configuration templates: a family lists them directly, without device folders.
        /// </summary>
        ConfigData = 4,

        /// <summary>
        /// Device description (GSD) catalog; Gsd is the same value under another spelling.
        /// </summary>
        GSD = 5,
        Gsd = GSD,

        /// <summary>
        /// No catalog type set; same value as Unknown.
        /// </summary>
        None = Unknown,

        /// <summary>
        /// No catalog type set (GSDML items); same value as Unknown.
        /// </summary>
        Undefined = Unknown,

        /// <summary>
        /// Sub items that are not offered by a catalog of their own (GSDML submodules).
        /// </summary>
        Unused = 6,

        /// <summary>
        /// GSDML catalog: a device per order number, modules filtered by device.
        /// </summary>
        GsdmlSingleCatalog = 7,

        /// <summary>
        /// GSDML catalog of modular devices: a device folder per order number holding its modules.
        /// </summary>
        GsdmlMultiCatalog = 8,

        /// <summary>
        /// GSDML devices listed with their modules and submodules below them.
        /// </summary>
        Fieldbus_GSDML = 9
    }
}
