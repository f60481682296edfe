using System;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// Defines different view options. Because the custom filterd catalog is a special content from it. This
    /// option can discriminate between the general controller (siemens) filter options and the general
    /// view of plc's. The option Hmi Library can also discriminate between the general hmi filter options 
    /// and the hmi library. So the externel source and own libraries are combined in one filter file.
    /// </summary>
    [FlagsAttribute]
    public enum EVPCatalogView
    {       
        /// <summary>
        /// The default view filter for objects
        /// </summary>
        Default = 0,

        /// <summary>
        /// The option for plc items with customer filtered catalog 
        /// </summary>
        Wrappable = 1,      

        /// <summary>
        /// The option for hmi libraries
        /// </summary>
        HmiLibrary = 2,
    }
}
