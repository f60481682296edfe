using System;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.Extension
{
    /// <summary>
    /// Extension methods for templates in the legacy catalog
    /// </summary>
    public static class VPCatalogTemplateExtension
    {
        /// <summary>
        /// Gets the <see cref="IVPItemDataObject"/> of an template
        /// </summary>
        /// <param name="manager">The current catalog manager</param>
        /// <param name="templateId">Id of the template</param>
        /// <returns>found data object</returns>
        public static IVPItemDataObject GetDeviceTemplate(this IVPCatalogManager manager, Guid templateId)
        {
            if (manager == null)
                return null;

            // Returns a clone, so callers can change the result without altering the catalog's
            // template. When several templates match, the first one wins.
            return manager.TemplateItemsSingle
                .Where(catalogItem => catalogItem.DataObject.DataGuid == templateId)
                .Select(catalogItem => catalogItem.DataObject.Clone())
                .FirstOrDefault();
        }


        /// <summary>
        /// Gets the <see cref="IVPItemDataObject"/> of an template
        /// </summary>
        /// <param name="manager">The current catalog manager</param>
        /// <param name="templateName">Name of the template</param>
        /// <returns>found data object</returns>
        public static IVPItemDataObject GetDeviceTemplate(this IVPCatalogManager manager, String templateName)
        {
            if (manager == null)
                return null;

            // Matches on the displayed tree caption rather than an id, so a renamed or translated
            // caption changes the result.
            return manager.TemplateItemsSingle
                .Where(catalogItem => catalogItem.TreeCaption == templateName)
                .Select(catalogItem => catalogItem.DataObject.Clone())
                .FirstOrDefault();
        }
    }
}
