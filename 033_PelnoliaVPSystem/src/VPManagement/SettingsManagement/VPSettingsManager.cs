using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Provides a basic interface for loading, accessing and saving versionized architecture informations like e.g. common properties, blockprostection settings, etc.
    /// It defines settings as atomic ids assigned to a container which stores an actual setting value. 
    /// also supports versionized load and save the setting type xml specific file.
    /// </summary>
    public class VPSettingsManager : IVPSettingsManager
    {
        #region SingletonPattern

        /// <summary>
        /// singleton pattern instance
        /// </summary>
        public static VPSettingsManager Instance => VPSingleton<VPSettingsManager>.Instance;

        /// <summary>
        /// Private constructor
        /// </summary>
        private VPSettingsManager()
        {
            // Failures are only logged, so the singleton can exist with no settings loaded and
            // later lookups then fail.
            try
            {
                ViewSettingsManager = new VPProjectViewSettingsManager(VPFileManager.Instance);
                Load();
            }
            catch (Exception ex)
            {
                VPLoggingFunctions.Error(this, "Error during construction of VPSettingsManager" + ex);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// internal xml settings path
        /// </summary>
        private static readonly string SettingsPath = Path.Combine(VPFileManager.Instance.BasePathToSettings, Environment.UserName, "Settings.xml");

        /// <summary>
        /// the loaded settings
        /// </summary>
        private VPSettings _settings;

        /// <summary>
        /// lock object to control multithreading specific get/set access
        /// </summary>
        private static readonly object SyncRoot = new object();

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the value of the setting with the given id
        /// </summary>
        public object this[uint settingId]
        {
            get
            {
                lock (SyncRoot)
                {
                    // Returns null for unknown ids, so callers casting to a value type must expect
                    // that.
                    return Get(settingId)?.ProvideValue();
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    Set(settingId, value);
                }
            }
        }

        /// <summary>
        /// Gets the manager of the project view settings
        /// </summary>
        public IVPProjectViewSettingsManager ViewSettingsManager { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the given setting, if the settingId not exist it will create a new one
        /// </summary>
        public TV GetOrCreateSetting<TV>(uint settingId, string settingName) where TV : VPSettingNodeBase, new()
        {
            // With no settings loaded, a new node is returned but not stored.
            TV returnValue = _settings?.Get(settingId) as TV;
            if (returnValue == null)
            {
                returnValue = new TV { Id = settingId, Name = settingName };
                _settings?.Set(returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Save setting changes to file
        /// </summary>
        public void Save()
        {
            // Settings are sorted before writing; nothing is written when serialization yields an
            // empty string.
            string serializedSettings = Serialize();
            if (!string.IsNullOrEmpty(serializedSettings))
            {
                VPFileManager.Instance.SaveFile(SettingsPath, serializedSettings);
            }
        }

        /// <summary>
        /// Creates and Saves default File Settings
        /// </summary>
        private void CreateandSaveDefaultSettings()
        {
            // The mnemonic upgrade must run after the defaults exist, since it sets a value on
            // them.
            CreateSettings();
            UpgradeMnemonicSetting();
            Save();
        }

        /// <summary>
        /// Loads all settings from file, if exist. If not exist loads default setting files.
        /// </summary>
        private void Load()
        {
            lock (SyncRoot)
            {
                // An empty or whitespace-only file is treated like a missing one and replaced with
                // defaults.
                if (File.Exists(SettingsPath))
                {
                    string settingsXml = File.ReadAllText(SettingsPath);
                    if (!string.IsNullOrWhiteSpace(settingsXml))
                    {
                        try
                        {
                            Deserialize(settingsXml);
                            return;
                        }
                        catch (InvalidOperationException ex)
                        {
                            VPLoggingFunctions.Error(this, "Settings file could not be read, default settings are used. " + ex);
                        }
                    }
                }
                CreateandSaveDefaultSettings();
            }
        }

        /// <summary>
        /// Create default setting values
        /// </summary>
        private void CreateSettings()
        {
            // Deserializing the bundled defaults replaces the whole settings tree; values that
            // depend on the machine are then filled in.
            Deserialize(Properties.Resources.Settings);
            InitializeDynamicValues();
        }

        private void InitializeDynamicValues()
        {
            Set((uint)EVPSettingId.ApplicationLanguage, VPFileManager.Instance.DefaultLanguageId);
            Set((uint)EVPSettingId.MnemonicLanguage, VPMnemonicManager.DefaultMnemonicId);
        }

        /// <summary>
        /// Returns the VPSetting object with the specified settingId, null if settingId does not exist.
        /// </summary>
        private VPSettingNodeBase Get(uint settingId)
        {
            VPSettingNodeBase setting = _settings?.Get(settingId);

            // An unknown id triggers a full rebuild from the bundled defaults, which picks up ids
            // added since the file was written.
            if (setting == null)
            {
                UpgradeSettings();
                setting = _settings.Get(settingId);
            }

            if (setting == null)
            {
                VPLoggingFunctions.Error(this, $"Unknown setting id {settingId}! Returning null.");
            }

            return setting;
        }

        /// <summary>
        /// Sets the value of a new setting object or an existing setting object with the specified settingId.
        /// The setting with the id cannot change the type on setting. The method checks type of the given value and the expected type of the setting.
        /// </summary>
        private void Set(uint settingId, object value)
        {
            // The value must be non-null; its type code has to match the type stored on the
            // setting, otherwise the write is rejected.
            TypeCode valueType = Type.GetTypeCode(value.GetType());
            VPSettingNodeBase setting = Get(settingId);

            if (setting == null)
            {
                UpgradeSettings();
                setting = Get(settingId);

                if (setting == null)
                {
                    VPLoggingFunctions.Error(this, $"Unknown setting id {settingId}! Setting will be ignored.");
                    return;
                }
            }

            if (setting.Type != valueType)
            {
                VPLoggingFunctions.Error(this, $"Type for setting with id {settingId} has invalid type {valueType}, expected is {setting.Type}! Setting will be ignored.");
                return;
            }

            // Values are stored as text and converted back by ProvideValue on read.
            setting.Value = value.ToString();

            _settings.Set(setting);
        }

        /// <summary>
        /// Serialize an object of VPSettings to an xml string
        /// </summary>
        private string Serialize()
        {
            _settings.Sort();
            XmlSerializer serializer = new XmlSerializer(typeof(VPSettings));
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };

            using (StringWriter textWriter = new StringWriter())
            using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
            {
                serializer.Serialize(xmlWriter, _settings, ns);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Deserializes an xml string to an object of VPSettings
        /// </summary>
        private void Deserialize(string settingsXml)
        {
            XmlSerializer xs = new XmlSerializer(typeof(VPSettings));
            using (MemoryStream completeStream = new MemoryStream(Encoding.UTF8.GetBytes(settingsXml)))
            {
                _settings = (VPSettings)xs.Deserialize(completeStream);
            }
        }

        /// <summary>
        /// Moves the mnemonic choice from the old text file into the settings and then deletes that
        /// file so this runs once.
        /// </summary>
        private void UpgradeMnemonicSetting()
        {
            int mnemonicId;
            if (VPMnemonicManager.ReadMnemonicSettingsFile(out mnemonicId))
            {
                Set((uint)EVPSettingId.MnemonicLanguage, mnemonicId);
                VPMnemonicManager.DeleteMnemonicSettingsFile();
            }
        }

        private void UpgradeSettings()
        {
            // The old nodes are copied first because Clear and CreateSettings drop the live list;
            // each old value is then applied on top of fresh defaults, and ids no longer in the
            // defaults are logged and dropped.
            List<VPSettingNodeBase> existingSettings = new List<VPSettingNodeBase>(_settings.Settings);
            _settings.Clear();
            CreateSettings();
            foreach (VPSettingNodeBase setting in existingSettings)
            {
                Set(setting.Id, setting.ProvideValue());
            }
            Save();
        }

        #endregion Methods
    }
}
