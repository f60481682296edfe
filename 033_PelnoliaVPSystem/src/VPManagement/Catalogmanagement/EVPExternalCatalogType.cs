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
        SubModules = 3
    }
}
