using System;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.UserManagement;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// Multi data object extension for VPData class.
    /// </summary>
    public static class VPItemDataExtension
    {
        /// <summary>
        /// Find object by identifier.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <returns>found item as object.</returns>
        private static IVPItemDataObject FindObjectDataByIdrecursive(IVPItemDataObject source, Guid dataId)
            => source?.DataGuid.Equals(dataId) ?? false ? source : source?.SubObjects.Select(subObject => FindObjectDataByIdrecursive(subObject, dataId)).FirstOrDefault(dataObject => dataObject != null);

        /// <summary>
        /// Find object data object by identifier.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="dataId">The data identifier.</param>
        /// <returns>found data object item.</returns>
        public static IVPItemDataObject FindObjectDataById(this IVPItemDataObject source, Guid dataId)
            => source?.DataGuid.Equals(dataId) ?? false ? source : source?.SubObjects.Select(subObject => FindObjectDataByIdrecursive(subObject, dataId)).FirstOrDefault(dataObject => dataObject != null);

        /// <summary>
        /// Extension method for get creation user name.
        /// </summary>
        /// <param name="itemData">data configuration object.</param>
        /// <returns>user name.</returns>
        public static string GetCreationUser(this IVPItemDataObject itemData)
            => GetUserName(itemData, "creationUser", "creationUser");

        /// <summary>
        /// Extension method for get creation time.
        /// </summary>
        /// <param name="itemData">data configuration object.</param>
        /// <returns>timestamp.</returns>
        public static uint GetCreationTime(this IVPItemDataObject itemData)
            => GetTimeStamp(itemData, "creationtime", "creationtime");

        /// <summary>
        /// Extension method for get modification user name.
        /// </summary>
        /// <param name="itemData">data configuration object.</param>
        /// <returns>user name.</returns>
        public static string GetModificationUser(this IVPItemDataObject itemData)
            => GetUserName(itemData, "modificationUser", "modificationUser");

        /// <summary>
        /// Extension method for get modification time.
        /// </summary>
        /// <param name="itemData">data configuration object.</param>
        /// <returns>timestamp.</returns>
        public static uint GetModificationTime(this IVPItemDataObject itemData)
            => GetTimeStamp(itemData, "modificationtime", "modificationtime");


        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <param name="itemData">The item data.</param>
        /// <param name="definitionKey">The definition key.</param>
        /// <param name="configurationKey">The configuration key.</param>
        /// <returns>user name.</returns>
        private static string GetUserName(IVPItemDataObject itemData, string definitionKey, string configurationKey)
        {
            // Definitions take precedence over Configurations. Only a configuration value is
            // treated as a login and turned into the user's full name.
            string value;
            if (itemData.Definitions.Data.ContainsKey(definitionKey))
            {
                value = itemData.Definitions.GetValue(definitionKey, "value");
            }
            else
            {
                value = itemData.Configurations.GetValue(configurationKey, "value");
                // Without user management, or for an unknown user, the raw stored value is
                // returned.
                IVPUser user = VPBindingManager.Instance.UserManagement?.GetUser(value);
                value = user != null ? user.FullName : value;
            }
            return value;
        }

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        /// <param name="itemData">The item data.</param>
        /// <param name="definitionKey">The definition key.</param>
        /// <param name="configurationKey">The configuration key.</param>
        /// <returns>timestamp.</returns>
        private static uint GetTimeStamp(IVPItemDataObject itemData, string definitionKey, string configurationKey)
        {
            // Returns 0 when neither definitions nor configurations contain the key. Unlike
            // GetUserName, configurations are checked with ContainsKey first.
            uint value = 0;
            if (itemData.Definitions.Data.ContainsKey(definitionKey))
            {
                value = itemData.Definitions.GetValue<uint>(definitionKey, "value");
            }
            else if (itemData.Configurations.Data.ContainsKey(configurationKey))
            {
                value = itemData.Configurations.GetValue<uint>(configurationKey, "value");
            }
            return value;
        }
    }
}
