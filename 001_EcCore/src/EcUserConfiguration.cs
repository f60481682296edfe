/*
 * Keeps user settings as string name/value pairs in memory, with typed getters and setters that
 * parse or format through the string form. Add creates a key, while every setter only overwrites a
 * key that already exists, so a key must be added or loaded before it is set. Getters give "", 0
 * or false for a missing key or text that does not parse. Load merges a versioned XML file, named
 * by the global IO manager, over the current entries. Save rewrites that whole file from the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EcResources.Logger;
using Logger = EcResources.Logger;

namespace EcCore
{
    public class EcUserConfiguration
    {
        private readonly Dictionary<string, string> _propertyList = new Dictionary<string, string>();
        /// <summary>
        /// Written as the version attribute of the root element; Load ignores any file whose
        /// version text differs from this.
        /// </summary>
        private const string FileVersion = "1";

        public void Add(string key, string value)
        {
            // Check key
            if (Logger.InternalError.AssertArgument(key != null, "Add: key is null")) return;

            // Check Value
            if (Logger.InternalError.AssertArgument(value != null, "Add: value is null")) return;

            // Dictionary.Add throws on a key that already exists, and nothing here catches it.
            _propertyList.Add(key, value);
        }
        
        public string GetAsString(string key)
        {
            // Check key
            if (Logger.InternalError.AssertArgument(key != null, "GetAsString: key is null")) return "";

            // Check if key is value
            if (Logger.InternalError.AssertArgument(_propertyList.ContainsKey(key), "GetAsString: key not found")) return "";

            return _propertyList[key];
        }

        public int GetAsInt(string key)
        {
            int value;

            // A missing key and unparsable text both end as 0, so "12x" and an unknown key give
            // the same result as a stored "0".
            if (!Int32.TryParse(GetAsString(key), out value)) return 0;

            return value;
        }

        public uint GetAsUint(string key)
        {
            uint value;

            if (!UInt32.TryParse(GetAsString(key), out value)) return 0;

            return value;
        }
        
        public double GetAsDouble(string key)
        {
            double value;

            // Parsing and SetAsDouble's ToString both use the current culture, so the stored text
            // depends on it; 1.5 can be written and read as "1,5".
            if (!Double.TryParse(GetAsString(key), out value)) return 0;

            return value;
        }

        public bool GetAsBool(string key)
        {
            // Check key
            if (Logger.InternalError.AssertArgument(key != null, "GetAsBool: key is null")) return false;

            // Check if key is value
            if (Logger.InternalError.AssertArgument(_propertyList.ContainsKey(key), "GetAsBool: key not found")) return false;

            bool value;

            // Boolean.TryParse accepts "True" or "false" in any case, matching what SetAsBool
            // writes through bool.ToString.
            return (Boolean.TryParse(GetAsString(key), out value)) ? value : false;
        }

        public void SetAsString(string key, string val)
        {
            // Check key
            if (Logger.InternalError.AssertArgument(key!=null, "SetAsString: key is null")) return;

            // Check if key is value
            if (Logger.InternalError.AssertArgument(_propertyList.ContainsKey(key), "SetAsString: key not found")) return;

            // Unlike Add, this accepts a null value.
            _propertyList[key] = val;
        }
        
        public void SetAsInt(string key, int val)
		{
            SetAsString(key, val.ToString());
        }

        public void SetAsUint(string key, uint val)
        {
            SetAsString(key, val.ToString());
        }

        public void SetAsDouble(string key, double val)
        {
            SetAsString(key, val.ToString());
        }

        public void SetAsBool(string key, bool val)
        {
            SetAsString(key, val.ToString());
        }

        public void Load()
        {
            Load(EcAppInstance.GlobalIoManager.GetUserConfigFileName());
        }

        void Load(string fileName)
        {
            // A missing file leaves the current entries untouched.
            if (!File.Exists(fileName)) return;

            Stream fileInStream = null;

            try
            {
                fileInStream = File.OpenRead(fileName);

                // Any exception while reading is swallowed; entries already read before the
                // failure stay in the dictionary.
                Load(fileInStream);
            }
            catch (Exception)
            {
                // An exception occured, so do not load the properties
            }
            finally
            {
                if (fileInStream != null) fileInStream.Close();
            }
        }

        void Load(Stream fileInStream)
        {
            var reader = XmlReader.Create(fileInStream);

            while (reader.Read())
            {
                // Valid tags are name="value"
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Check the file version
                    if (reader.Name == "settings")
                    {
                        var fileVersion = reader.GetAttribute("version");

                        // The settings element encloses all setting elements, so a missing or
                        // different version ends loading before any entry is read. A file with no
                        // settings element is still read.
                        if (String.IsNullOrEmpty(fileVersion) || (!fileVersion.Equals(FileVersion)))
                            return;
                    }

                    if (reader.Name == "setting")
                    {
                        string key = reader.GetAttribute("name");
                        string value = reader.GetAttribute("value");

                        if (!String.IsNullOrEmpty(key))
                        {
                            try
                            {
                                // The indexer adds or overwrites, so a name repeated in the file
                                // keeps its last value. A missing value attribute stores null.
                                _propertyList[key] = value;
                            }
                            catch (Exception ex)
                            {
                                Logger.LogManager.GlobalLogger.LogException("EcUserConfiguration.Load()", ex);
                            }
                        }
                        else
                            Logger.LogManager.GlobalLogger.LogMsg(LogMsg.EErrInvalidUserConfigFileData);
                    }
                }
            }

            reader.Close();
        }


        public void Save()
        {
            Save(EcAppInstance.GlobalIoManager.GetUserConfigFileName());
        }

        void Save(string fileName)
        {
            // Delete the existing file
            if (File.Exists(fileName)) File.Delete(fileName);

            Stream fileOutStream = null;

            try
            {
                fileOutStream = File.Open(fileName, FileMode.Create, FileAccess.Write);

                Save(fileOutStream);
            }
            catch (Exception)
            {
                // An exception occured, so do not save the properties
            }
            finally
            {
                if (fileOutStream != null) fileOutStream.Close();
            }
        }

        void Save(Stream fileInStream)
        {
            var writeWorkSettings = new XmlWriterSettings();
            writeWorkSettings.Indent = true;
            writeWorkSettings.IndentChars = "  ";

            // Disposing the writer closes the still-open settings element and flushes. The stream
            // itself is closed by the caller in its finally block.
            using (var writer = XmlWriter.Create(fileInStream, writeWorkSettings))
            {
                writer.WriteStartDocument();

                writer.WriteStartElement("settings");
                writer.WriteAttributeString("version", FileVersion);

                // Save all values
                foreach (var keyValue in _propertyList)
                {
                    writer.WriteStartElement("setting");
                    writer.WriteAttributeString("name", keyValue.Key);
                    writer.WriteAttributeString("value", keyValue.Value);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Two configurations match when they have the same key count and each key maps to an equal
        /// value, compared ordinally. A null value equals only null, so {"a": ""} and {"a": null}
        /// differ.
        /// </summary>
        public bool Equals(EcUserConfiguration userConfig)
        {
            if (Logger.InternalError.AssertArgument(userConfig != null, "Equals: userConfig is null!")) return false;

            if (_propertyList.Keys.Count != userConfig._propertyList.Keys.Count) return false;

            foreach (var key in _propertyList.Keys)
            {
                var value1 = _propertyList[key];
                string value2;
                if (!userConfig._propertyList.TryGetValue(key, out value2)) return false;

                if (String.IsNullOrEmpty(value1) || String.IsNullOrEmpty(value2))
                {
                    if (value1 != value2) return false;
                    continue;
                }

                if (!value1.Equals(value2)) return false;
            }
            return true;
        }
    }
}
