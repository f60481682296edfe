using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using EcEniEngine;
using EcResources.Logger;

namespace EcCore.UpgradeV15
{
    /// <summary>
    /// Reads a project of file format version 1 or 2. Each Device element holds the device's Name,
    /// its engine settings and UI data in Engine/Settings, and its slaves as ENI Slave elements
    /// (Info/Name, Info/PhysAddr, identity, process data, mailbox) with their own UI data in
    /// Slave/Engine/Settings. The slaves are imported through the engine's ENI import; the settings
    /// and UI data are handed to the Helper.
    /// </summary>
    public class EcConfigurationV1
    {
        public interface IHelper
        {
            void OnDeserializeConfigDevice(EcSerializationInfo serInfo, XPathNavigator settingsNode, EcEniDevice device);

            void OnDeviceLoadUiConfiguration(EcSerializationInfo serInfo, XPathNavigator uiNode, EcEniDevice device);

            void OnSlaveLoadUiConfiguration(EcSerializationInfo serInfo, XPathNavigator uiNode, EcEniSlave slave);
        }

        private readonly EcEniFile _eniFile;
        private readonly string _configName;

        public EcConfigurationV1(EcEniFile eniFile, string configName)
        {
            _eniFile = eniFile;
            _configName = configName;
            Devices = new List<EcEniDevice>();
        }

        /// <summary>
        /// Receives the settings and UI data; attach it before LoadConfiguration.
        /// </summary>
        public IHelper Helper { get; set; }

        public List<EcEniDevice> Devices { get; private set; }

        /// <summary>
        /// False when the stream is no readable XML or a device's slaves cannot be imported.
        /// </summary>
        public bool LoadConfiguration(Stream inStream, bool isCompressed)
        {
            Devices.Clear();
            try
            {
                XPathDocument document;
                using (var stream = isCompressed ? new GZipStream(inStream, CompressionMode.Decompress, true) : inStream)
                    document = new XPathDocument(stream);

                var serInfo = new EcSerializationInfo
                {
                    FileType = EcSerializationInfo.EFileType.ECustom,
                    CurrentXmlSource = _configName,
                    FileVersion = new Version(1, 0),
                    LanguageTag = _eniFile.LanguageTag
                };

                var deviceIt = document.CreateNavigator().Select("/*/Device");
                while (deviceIt.MoveNext())
                {
                    var device = LoadDevice(serInfo, deviceIt.Current);
                    if (device == null)
                        return false;
                    Devices.Add(device);
                }
                return true;
            }
            catch (Exception e)
            {
                LogManager.GlobalLogger.LogException("EcConfigurationV1.LoadConfiguration()", e);
                return false;
            }
        }

        private EcEniDevice LoadDevice(EcSerializationInfo serInfo, XPathNavigator deviceNode)
        {
            var device = EcEniDevice.CreateDevice(_eniFile);
            var name = deviceNode.SelectSingleNode("Name") ?? deviceNode.SelectSingleNode("@Name");
            if (name != null)
                device.Name = name.Value;
            serInfo.DeviceConfiguration = device.ConfigDevice;

            // The device settings come first: the UI data of the device and its slaves is stored
            // per device entry that the helper creates there.
            var settingsNode = deviceNode.SelectSingleNode("Engine/Settings");
            if (settingsNode != null && Helper != null)
            {
                Helper.OnDeserializeConfigDevice(serInfo, settingsNode, device);
                Helper.OnDeviceLoadUiConfiguration(serInfo, settingsNode, device);
            }

            var slaveNodes = deviceNode.Select("Slave").Cast<XPathNavigator>().Select(n => n.Clone()).ToList();
            if (slaveNodes.Count == 0)
                return device;

            // The slaves are ENI Slave elements; the engine imports them from a file.
            var eniFileName = Path.GetTempFileName();
            try
            {
                using (var writer = XmlWriter.Create(eniFileName))
                {
                    writer.WriteStartElement("EtherCATConfig");
                    writer.WriteStartElement("Config");
                    foreach (var slaveNode in slaveNodes)
                        slaveNode.WriteSubtree(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                if (!device.ImportEni(eniFileName))
                    return null;
            }
            finally
            {
                File.Delete(eniFileName);
            }

            if (Helper == null)
                return device;

            foreach (var slaveNode in slaveNodes)
            {
                var uiNode = slaveNode.SelectSingleNode("Engine/Settings");
                var physAddrNode = slaveNode.SelectSingleNode("Info/PhysAddr");
                if (uiNode == null || physAddrNode == null)
                    continue;
                var physAddr = EcXmlUtility.ParseHexInt(serInfo, physAddrNode);
                var slave = device.Slaves.FirstOrDefault(s => s.Address == physAddr);
                if (slave != null)
                    Helper.OnSlaveLoadUiConfiguration(serInfo, uiNode, slave);
            }
            return device;
        }
    }
}
