using System.IO;
using System.Xml.Linq;
using EmbeddedResources;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPConfiguration.Implementation;
using System;

namespace Pelnolia.VPSystem.VPConfiguration.Configurations
{
    /// <summary>
    /// The base implementation for the VP Configuration
    /// </summary>
    public abstract class VPConfigurationBase<TConfig> : IVPConfiguration
    {
        /// <summary>
        /// The config path
        /// </summary>
        protected string ConfigPath;

        /// <summary>
        /// The VPConfiguration -> id
        /// </summary>
        private Guid _id;

        /// <summary>
        /// Initializes the instance of the class VPConfigurationBase
        /// </summary>
        protected VPConfigurationBase(string id)
        {
            // Throws if the string is not a valid Guid. The derived configurations pass
            // StringTable entries here, so those entries must parse as Guids.
            Init(Guid.Parse(id));
        }

        protected VPConfigurationBase(Guid id)
        {
            Init(id);
        }

        /// <summary>
        /// Gets the name of the config.
        /// </summary>
        /// <value>
        /// The config name.
        /// </value>
        public abstract string Name { get; }

        /// <summary>
        /// Gets or sets the VPConfiguration -> id
        /// </summary>
        /// <value>
        /// The VPConfiguration -> id
        /// </value>
        public Guid Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Gets or sets the source of the actual configuration.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public abstract TConfig Source { get; set; }


        /// <summary>
        /// Gets the source of the actual configuration.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        object IVPConfiguration.Source => Source;

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public IVPConfigurationNodeCollection Content { get; private set; }


        /// <summary>
        /// It gets content of the configuration.
        /// </summary>
        public abstract TConfig GetConfiguration();

        /// <summary>
        /// Both constructors go through here. ConfigPath is set before a derived constructor body
        /// runs, so code in those bodies can already use it.
        /// </summary>
        private void Init(Guid id)
        {
            // Read once per instance. If the file manager's base path changes later, instances
            // that already exist keep the old path.
            ConfigPath = VPFileManager.Instance.BasePathToConfigFiles;
            Id = id;
            // Content starts as an empty collection and is never null, so derived classes can add
            // to it without checking.
            Content = new VPConfigurationNodeCollection();
        }

        #region Protected Methods

        /// <summary>
        /// Validates the configuration file source.
        /// </summary>
        /// <param name="configFilePath">The configuration file path.</param>
        /// <returns>
        /// True when the configuration file exists.
        /// </returns>
        protected bool ValidateConfigFileSource(string configFilePath)
        {
            // Logs the full path before the existence check, whether or not the file turns out to
            // exist.
            VPLoggingFunctions.Debug(this, string.Format(StringTable.GetString(1698), configFilePath));

            // Only checks that the file exists. It does not check that the file can be read or
            // parsed.
            return File.Exists(configFilePath);
        }

        /// <summary>
        /// Loads the encrypted configuration file through the encrypted configuration loader.
        /// </summary>
        protected XDocument LoadConfigurationFac(object sender, string configFilePath, string key)
        {
            return EncryptedConfigLoader.VPDecryptLoadXDocument(sender, configFilePath, key);
        }

        #endregion
    }
}
