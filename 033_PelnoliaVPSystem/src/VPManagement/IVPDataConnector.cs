using System;
using System.Reflection;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Interface a connector which holds bindings
    /// </summary>
    public interface IVPDataConnector
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        Guid Id { get; }
        /// <summary>
        /// Gets the connect info.
        /// </summary>
        /// <value>The connect info.</value>
        IVPConfigurationNode ConnectInfo { get; }
        /// <summary>
        /// Gets the provider library.
        /// </summary>
        /// <value>The provider libary.</value>
        Assembly ProviderLibary { get; }

        /// <summary>
        /// Indexer to find providers
        /// </summary>
        /// <param name="typeOfBinding"></param>
        /// <returns></returns>
        IVPDataProvider this[VPAccessorDataContext.EVPBindingType typeOfBinding] { get; }

        /// <summary>
        /// Checks the existens of aein bindng provider
        /// </summary>
        /// <returns></returns>
        bool Exists(VPAccessorDataContext.EVPBindingType typeOfBinding);

        /// <summary>
        /// Connects the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns></returns>
        bool Connect(IVPConfigurationNode configuration);
        /// <summary>
        /// Disconnects
        /// </summary>
        void Disconnect();
        /// <summary>
        /// Disconnects the specified binding type.
        /// </summary>
        /// <param name="typeOfBinding">Type of the binding.</param>
        void Disconnect(VPAccessorDataContext.EVPBindingType typeOfBinding);
    }
}
