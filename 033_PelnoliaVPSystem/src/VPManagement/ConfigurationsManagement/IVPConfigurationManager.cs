/*
 * Declares a registry of configurations keyed by Guid. RegisterConfiguration returns the id that
 * IsRegistered, the indexer and UnRegisterConfiguration then take. Fixed properties expose the
 * framework, syntax, compiler and compiler-wrapper configurations and a feature toggle manager.
 */
using Pelnolia.VPSystem.VPConfiguration.Configurations;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle;
using System;

namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement
{
    public interface IVPConfigurationManager
    {
        #region Properties

        IVPConfiguration FrameworkConfiguration { get; }
        /// <summary>
        /// Unlike the other three fixed configurations, this one is typed as
        /// IVPS7SyntaxConfiguration.
        /// </summary>
        IVPS7SyntaxConfiguration SyntaxConfiguration { get; }
        IVPConfiguration CompilerConfiguration { get; }
        IVPConfiguration CompilerWrapperConfiguration { get; }
        IVPConfiguration this[Guid id] { get; }

        IVPFeatureToggleManager ToggleManager { get; }

        #endregion //Properties

        #region Public Methods

        bool IsRegistered(Guid id);
        Guid RegisterConfiguration(IVPConfiguration configuration);
        bool UnRegisterConfiguration(Guid id);
        IVPConfigurationNode CreateConfigurationNode();
        IVPConfigurationNode CreateConfigurationNode(string nodeType);

        #endregion //Public Methods
    }
}
