namespace Pelnolia.VPSystem.VPManagement.Extension
{
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
    using Pelnolia.VPSystem.VPObjects.VPData;

    /// <summary>
    /// Reads the children of a data object from the data source of the accessor whose context
    /// names the level of the children. The owner item goes along as tag. Without an accessor or
    /// data source the list is empty.
    /// </summary>
    public static class VPDataManagementExtension
    {
        public static List<IVPResultChildSelection> GetSubObjectList(this IVPDataManagement dataManager, IVPDataAccessor accessor,
            int? ownerLink = null, int? parentLink = null, int? dataTemplateLink = null, IVPItemDataObject ownerItem = null)
        {
            return accessor?.DataSource?.SelectObjectChilds((int)accessor.Context, ownerLink, parentLink, dataTemplateLink, ownerItem)
                   ?? new List<IVPResultChildSelection>();
        }

        /// <summary>
        /// The elements of a device, which hang at the device and not at the project.
        /// </summary>
        public static List<IVPResultChildSelection> GetSubObjectListDeviceElements(this IVPDataManagement dataManager, IVPDataAccessor accessor,
            int? deviceLink, IVPItemDataObject ownerItem = null)
        {
            return accessor?.DataSource?.SelectObjectChilds((int)accessor.Context, deviceLink, true, ownerItem)
                   ?? new List<IVPResultChildSelection>();
        }

        public static List<IVPResultTreeChildSelection> GetTreeSubObjectList(this IVPDataManagement dataManager, IVPDataAccessor accessor,
            int? ownerLink, int? parentLink, int? dataTemplateLink, IVPItemDataObject ownerItem = null)
        {
            return accessor?.DataSource?.SelectTreeObjectChilds((int)accessor.Context, ownerLink, parentLink, dataTemplateLink, ownerItem)
                   ?? new List<IVPResultTreeChildSelection>();
        }
    }
}
