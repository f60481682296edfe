/*
 * Keeps a process-wide registry of configuration objects keyed by Guid, filled at first access
 * with the built-in framework, data connection, commands, compiler, syntax, keyword and feature
 * configurations. Instance creates the single manager lazily under a lock, and the constructor
 * registers the defaults before the instance is assigned. Typed properties look up well-known ids
 * and return null when nothing is registered under them. The manager also creates configuration
 * nodes by type name and holds a feature toggle manager that callers set through SetToggleManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPConfiguration.Configurations;
using Pelnolia.VPSystem.VPConfiguration.Node;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.VPSystem.VPConfiguration
{
    public sealed class VPConfigurationManager : IVPConfigurationManager
    {
        /// <summary>
        /// volatile lets the unlocked first check in Instance see a fully constructed manager.
        /// </summary>
        static volatile VPConfigurationManager _instance;
        Dictionary<Guid, IVPConfiguration> _configurations;
        IVPFeatureToggleManager _toggleManager;
        static readonly  object Locker = new object();

        private VPConfigurationManager()
        {
            Configurations = new Dictionary<Guid, IVPConfiguration>();
            RegiterDefaultConfigurations();

        }

        public static VPConfigurationManager Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;

                // The second null test inside the lock stops two threads that both saw null from
                // each constructing a manager.
                lock (Locker)
                    if (_instance == null)
                        _instance = new VPConfigurationManager();
                return _instance;
            }
        }

        public IVPConfiguration FrameworkConfiguration => IsRegistered(SVPConfigurationConstants.FrameWorkProperties) ? this[SVPConfigurationConstants.FrameWorkProperties] : null;

        public IVPS7SyntaxConfiguration SyntaxConfiguration => IsRegistered(SVPConfigurationConstants.SystemConfigSyntaxTypesId) ? this[SVPConfigurationConstants.SystemConfigSyntaxTypesId] as IVPS7SyntaxConfiguration : null;
        public IVPConfiguration CompilerConfiguration => IsRegistered(SVPConfigurationConstants.SystemConfigCompilerControllerId) ? this[SVPConfigurationConstants.SystemConfigCompilerControllerId] : null;
        public IVPConfiguration CompilerWrapperConfiguration => IsRegistered(SVPConfigurationConstants.SystemConfigCompilerExternalsId) ? this[SVPConfigurationConstants.SystemConfigCompilerExternalsId] : null;

        internal IVPConfiguration CommandConfiguration => IsRegistered(SVPConfigurationConstants.CommandInterfacesId) ?
                                                                                this[SVPConfigurationConstants.CommandInterfacesId] : null;

        Dictionary<Guid, IVPConfiguration> Configurations
        {
            get => _configurations;
            set => _configurations = value;
        }

        /// <summary>
        /// Returns null for an unregistered id instead of throwing the way the dictionary indexer
        /// would.
        /// </summary>
        public IVPConfiguration this[Guid id] => Configurations.ContainsKey(id) && this.Configurations.FirstOrDefault(p => p.Key.Equals(id)).Value != null ?
            this.Configurations.FirstOrDefault(p => p.Key.Equals(id)).Value : null;

        public bool IsRegistered(Guid id)
        {
            return this[id] != null ;
        }


        public IVPFeatureToggleManager ToggleManager
        {
            get => _toggleManager;
            private set => _toggleManager = value;
        }

        private void RegiterDefaultConfigurations()
        {
            // VPFeatureConfig receives this manager while it is still being constructed, after
            // Configurations exists. The returned ids are not kept, so later lookups depend on
            // each configuration's own Id.
            var id = RegisterConfiguration(new VPFrameworkConfig());
            RegisterConfiguration(new VPDataConnectionConfig());
            var commandsId = RegisterConfiguration(new VPCommandsConfig());
            var controllerId = RegisterConfiguration(new VPS7CompilerControllerConfig());
            var compilerId = RegisterConfiguration(new VPCompilerInterfaceConfig());
            var syntaxId = RegisterConfiguration(new VPS7SyntaxConfig());
            var keywordsId =RegisterConfiguration(new VPS7CodeKeyWords());
            var featureToggleId = RegisterConfiguration(new VPFeatureConfig( this));

        }

        /// <summary>
        /// An existing id replaces the stored configuration in place. A Guid.Empty id is first
        /// replaced by a new Guid written back onto the object, so a new config with an empty Id is
        /// added under that generated Guid, which is also returned.
        /// </summary>
        public Guid RegisterConfiguration(IVPConfiguration configuration)
        {
            if (Configurations.ContainsKey(configuration.Id))
            {
                Configurations[configuration.Id] = configuration;
                return configuration.Id;
            }

            //generate new Id for configuration
            if (configuration.Id == Guid.Empty) configuration.Id = Guid.NewGuid();
            Configurations.Add(configuration.Id, configuration);
            return configuration.Id;
        }

        public bool UnRegisterConfiguration(Guid id)
        {
            // Returns false when the id is not registered and true when the entry was removed.
            return Configurations.ContainsKey(id) && Configurations.Remove(id);
        }

        public IVPConfigurationNode CreateConfigurationNode()
        {
            return new VPConfigurationNodeBase();
        }

        public IVPConfigurationNode CreateConfigurationNode(string nodeType)
        {
            // Only the exact, case-sensitive string "connection" yields a node that decrypts
            // command attributes; any other value, including null, gives the plain base node.
            return nodeType == "connection" ? new VPConfigurationConnectionNode() : new VPConfigurationNodeBase();
        }

        /// <summary>
        /// ToggleManager stays null until this is called, since the constructor never sets it.
        /// </summary>
        public void SetToggleManager(IVPFeatureToggleManager manager)
        {
            ToggleManager = manager;
        }
    }
}
