using System;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Manages data connectors keyed by Guid and gives out accessors for them. Connect returns the
    /// new connector id, and isDefault makes it the DefaultConnector. Failures are reported through
    /// LastConnectorException instead of thrown exceptions. DisConnect also removes the connector
    /// from the cache, so that id no longer resolves afterwards. In the Load methods a null id is
    /// allowed, and each loaded row is passed to the getItem callback. GetAccessor accepts an empty
    /// connectorId.
    /// </summary>
    public interface IVPDataManagement
    {
        /// <summary>
        /// Gets the default connector.
        /// </summary>
        /// <value>The default connector.</value>
        Guid DefaultConnector { get; }

        /// <summary>
        /// Gets the base accessor creator factory.
        /// </summary>
        /// <value>The base accessor creator factory.</value>
        IVPAccessorCreatorFactory BaseAccessorCreatorFactory { get; }

        /// <summary>
        /// Indexer to access one dataconnector.
        /// </summary>
        /// <value>The <see cref="IVPDataConnector" />.</value>
        IVPDataConnector this[Guid id] { get; }

        /// <summary>
        /// Gets the last exception from the last call by connector services.
        /// </summary>
        /// <value>The last exception.</value>
        IVPException LastConnectorException { get; }

        /// <summary>
        /// Connects at a specific binding provider.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>IVPDataConnector.</returns>
        Guid Connect(IVPConfigurationNode configuration, bool isDefault = false);

        /// <summary>
        /// Disconnects at the specified dataconnector and removes it from cache.
        /// </summary>
        /// <param name="id"></param>
        void DisConnect(Guid id);

        /// <summary>
        /// Switches the connection to described provider.
        /// </summary>
        /// <param name="connectorId">Binding name.</param>
        /// <returns>True, if switched succesfully, else false.</returns>
        bool SwitchConnection(Guid connectorId);

        /// <summary>
        /// Determines whether a dataconnection exists.
        /// </summary>
        /// <param name="id">Connectorname.</param>
        /// <returns><pre>True</pre> if connection exists, else <pre>false</pre>.</returns>
        bool Exists(Guid id);

        /// <summary>
        /// Loads the object.
        /// </summary>
        /// <param name="sender">The sender.</param>
        void LoadObject(IVPItemDataObject sender);


        /// <summary>
        /// Loads the object.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="id">The id.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="getItem">The get item.</param>
        void LoadDefinition(IVPDataAccessor accessor, int? id, int owner, Action<IVPDataParameter> getItem);

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="id">The id.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="getItem">The get item.</param>
        void LoadConfiguration(IVPDataAccessor accessor, int? id, int owner, Action<IVPDataParameter> getItem);

        /// <summary>
        /// Loads the attribut.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="dataSubContext"></param>
        /// <param name="id">The id.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="getItem">The get item.</param>
        void LoadAttribut(IVPDataAccessor accessor, VPAccessorDataContext.EVPDataSourceSubContext dataSubContext,
                          int? id, int owner,
                          Action<IVPDataAttribut> getItem);

        /// <summary>
        /// Saves the object.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="sender">The sender.</param>
        /// <returns><c>true</c> if saved, <c>false</c> otherwise.</returns>
        bool SaveObject(IVPDataAccessor accessor, IVPItemDataObject sender);

        /// <summary>
        /// Gets the accessor.
        /// </summary>
        /// <param name="connectorId">Guid of the connector, can be empty </param>
        /// <param name="binding"></param>
        /// <returns>IVPDataAccessor.</returns>
        IVPDataAccessor GetAccessor(Guid connectorId, VPAccessorDataContext.EVPBindingType binding = VPAccessorDataContext.EVPBindingType.Default);

        /// <summary>
        /// Name of the default application document.
        /// </summary>
        string DefaultApplicationDocument { get; }
    }
}
