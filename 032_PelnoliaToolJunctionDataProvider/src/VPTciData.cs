/*
 * Reads a TCI XML file into flat settings. The file is deserialized into the InvocationInterface
 * tree and general attributes are copied into properties. The tool name is matched against enum
 * descriptions, and the vendor and ident numbers come from the first selected device. Construction
 * only stores the path; nothing is read until InitializeAndReturnData runs. Properties keep
 * whatever was assigned before a failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Pelnolia.ToolJunction.DataProvider.Tci.Exceptions;
using Pelnolia.ToolJunction.DataProvider.Tci.SerializationData.TCI;
using Pelnolia.VPSystem.VPManagement.ToolJunction;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.ToolJunction.DataProvider.Tci
{
    public class VPTciData : IVPToolProjectBaseParameter
    {
        /// <summary>
        /// Path given to the constructor; read only by InitializeAndReturnData.
        /// </summary>
        private readonly string _xmlFIle;

        public EVPThirdPartyTool ThirdPartyTool { get; set; }
        public string ToolDisplayName => ThirdPartyTool.GetDescription().ToLower();
        public string PlcName { get; set; }
        public string IdentNumber { get; set; }
        public string Language { get; set; }
        public int SelectedEntryPoint { get; set; }
        public string ProjectRelatedPath { get; set; }
        public string SchemaPath { get; set; }
        public string PlcId { get; set; }
        public string DeviceId { get; set; }
        public string VendorId { get; set; }

        public VPTciData(string xmlFIle)
        {
            _xmlFIle = xmlFIle;
        }

        private void DeserializeTciData(string tciXmlFile)
        {
            XmlSerializer tciSerializer = new XmlSerializer(typeof(InvocationInterface));

            // ReadWrite sharing lets the file be opened while another process still holds it open
            // for writing.
            using (FileStream fileStream = new FileStream(tciXmlFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                try
                {
                    if (!(tciSerializer.Deserialize(fileStream) is InvocationInterface deserializedData))
                        throw new VPTciDataDeserializationException();

                    ThirdPartyTool = GetThirdPartyTool(deserializedData.General.DisplayNameES);
                    Language = deserializedData.General.CurrentLanguage;
                    PlcName = deserializedData.General.PlcName;
                    PlcId = deserializedData.General.PlcID;
                    ProjectRelatedPath = deserializedData.General.ProjectRelatedPath;
                    SelectedEntryPoint = deserializedData.General.SelectedEntryPoint;
                    SchemaPath = deserializedData.General.SchemaPath;

                    // Returning here is the only success path; a false result falls through to the
                    // throw after the using block.
                    if (GetRelevantValuesFromDeviceParameters(deserializedData))
                        return;
                }
                finally
                {
                    fileStream.Close();
                }
            }

            throw new VPTciDataDeserializationException();
        }

        private EVPThirdPartyTool GetThirdPartyTool(string generalDisplayNameEs)
        {
            // Enum values are tried in declaration order with a current-culture, case-insensitive
            // comparison; the first matching description wins.
            foreach (EVPThirdPartyTool item in Enum.GetValues(typeof(EVPThirdPartyTool)))
            {
                if (item.GetDescription().Equals(generalDisplayNameEs, StringComparison.CurrentCultureIgnoreCase))
                    return item;
            }

            throw new VPNotSupportedThirdPartyToolException(generalDisplayNameEs);
        }

        /// <summary>
        /// Only the first device that is selected itself or has a selected module is examined.
        /// FirstOrDefault yields that device's GetValues result, or false if no device qualifies.
        /// Later devices are never tried, even when the first lacks a value.
        /// </summary>
        private bool GetRelevantValuesFromDeviceParameters(InvocationInterface deserializedData) =>
            deserializedData.SubsystemList
                .SelectMany(subSystemItem => subSystemItem.DeviceList)
                .Where(deviceItem => deviceItem.IsSelected || deviceItem.ModuleList.Any(moduleItem => moduleItem.IsSelected))
                .Select(GetValues).FirstOrDefault();

        private bool GetValues(VPTciDeviceItem deviceItem)
        {
            bool allValuesFound = false;
            bool identNumberFound = false;
            bool vendorIdFound = false;

            // Assigned before the parameters are searched, so it stays set even when this returns
            // false.
            DeviceId = deviceItem.DeviceReference;

            foreach (VPTciParameterItem parameterItem in deviceItem.ParameterList)
            {
                switch (parameterItem.Name)
                {
                    // Each flag records one value, and allValuesFound turns true only when the
                    // second of the two arrives. For parameters VendorID, Other, IdentNumber, it
                    // becomes true at IdentNumber and the loop returns there, so any later
                    // duplicates are ignored.
                    case "VendorID":
                        VendorId = parameterItem.Value;
                        vendorIdFound = true;
                        allValuesFound = identNumberFound;
                        break;
                    case "IdentNumber":
                        IdentNumber = parameterItem.Value;
                        identNumberFound = true;
                        allValuesFound = vendorIdFound;
                        break;
                }
                
                if(allValuesFound)
                    return true;
            }

            return false;
        }

        internal void InitializeAndReturnData() => DeserializeTciData(_xmlFIle);
    }
}
