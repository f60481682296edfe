using System.Xml.Serialization;
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Connections.Model.StoreStrategy
{
    /// <summary>
    /// Base strategy for accessing a connection store.
    /// </summary>
    [XmlInclude(typeof(VPConnectionStoreStrategy))]
    [XmlInclude(typeof(VPUndefinedConnectionStoreStrategy))]
    [XmlInclude(typeof(VPOneSidedRemoteConnectionStoreStrategy))]
    public abstract class VPConnectionBaseStoreStrategy : IVPConnectionStoreStrategy
    {
        #region Methods

        /// <summary>
        /// Stores the specific node in the connection store.
        /// </summary>
        /// <param name="connectionNode">connection information for this store operation</param>
        public abstract void Store(IVPConnectionNode connectionNode);

        /// <summary>
        /// Removes the specific node from the connection store.
        /// </summary>
        /// <param name="connectionNode">connection information for this remove operation</param>
        public abstract void Remove(IVPConnectionNode connectionNode);

        #endregion
    }
}
