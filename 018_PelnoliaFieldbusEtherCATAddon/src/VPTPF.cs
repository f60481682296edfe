/*
 * Reads project and device details from a .tpf XML file whose path is the program's first
 * command-line argument, then deletes that file. GetAllTPFInfo fixes the order: the path is stored
 * in _tpfPath first, then each getter loads the file anew to read one attribute, and deletion
 * comes last.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    /// <summary>
    ///     The class offered for dealing with a .tpf from Step 7
    /// </summary>
    internal sealed class VPTPF
    {
        #region Fields

        private string _tpfPath = "";

        /// <summary>
        /// Namespace of the TPF elements; element names are looked up only within it.
        /// </summary>
        private readonly XNamespace _ns = "http://www.profibus.com/TCI/2006/03/TPF";

        #endregion

        #region TPF_File_Method

        /// <summary>
        ///     get all information from the .tpf
        /// </summary>
        /// <returns>The information as list</returns>
        public List<string> GetAllTPFInfo()
        {
            var tempInfo = new List<string>();

            GetTPFPath();
            // Callers depend on this position order: project path, PLC ID, device ID, subsystem
            // ID, PLC name, language. A missing file or value gives an empty string at that
            // position.
            tempInfo.Add(GetProjectPath());
            tempInfo.Add(GetPlcID());
            tempInfo.Add(GetDeviceID());
            tempInfo.Add(GetSubsystemID());
            tempInfo.Add(GetPlcName());
            tempInfo.Add(GetCurrentLanguage());
            // Because the file is deleted, a second call with the same command line finds nothing
            // and returns six empty strings.
            DeleteTPF();

            return tempInfo;
        }

        private void GetTPFPath()
        {
            try
            {
                var ss = Environment.GetCommandLineArgs();
                // Index 0 holds the program itself, so the .tpf path is the first real argument;
                // without it _tpfPath keeps its current value.
                if (ss.Length > 1)
                {
                    _tpfPath = ss[1];
                }
            }
            catch (Exception)
            {
                _tpfPath = "";
            }
        }

        private void DeleteTPF()
        {
            if (File.Exists(_tpfPath))
            {
                File.Delete(_tpfPath);
            }
        }

        private string GetXMLValues(string nodeName, string attributeName)
        {
            try
            {
                var valueList = from node in XDocument.Load(_tpfPath).Descendants(_ns + nodeName)
                                select node.Attribute(attributeName);

                // Only the first matching element counts; no match or a missing attribute throws,
                // and the catch returns an empty string.
                return valueList.ElementAt(0).Value.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private string GetProjectPath()
        {
            var plcProjectPath = "";

            if (!File.Exists(_tpfPath))
            {
                return plcProjectPath;
            }

            plcProjectPath = GetXMLValues("General", "ProjectRelatedPath");
            // The path is cut just before "Global", so "P\Global\X" becomes "P\"; a match at index
            // 0 or no match leaves it whole.
            var subInt = plcProjectPath.IndexOf("Global", StringComparison.Ordinal);

            if (subInt > 0)
            {
                plcProjectPath = plcProjectPath.Remove(subInt);
            }

            return plcProjectPath;
        }

        private string GetCurrentLanguage()
        {
            string result = string.Empty;

            if (File.Exists(_tpfPath))
            {
                result = GetXMLValues("General", "CurrentLanguage");
            }

            return result;
        }

        private string GetPlcID()
        {
            return File.Exists(_tpfPath) ? GetXMLValues("General", "PlcID") : "";
        }

        private string GetPlcName()
        {
            return File.Exists(_tpfPath) ? GetXMLValues("General", "PlcName") : "";
        }

        private string GetDeviceID()
        {
            return File.Exists(_tpfPath) ? GetXMLValues("DeviceItem", "DeviceReference") : "";
        }

        private string GetSubsystemID()
        {
            var ethercatMwProjectPath = "";

            if (!File.Exists(_tpfPath))
            {
                return ethercatMwProjectPath;
            }

            ethercatMwProjectPath = GetXMLValues("SubsystemItem", "Name");
            // Takes the text inside the last parentheses, assuming they close the name: "Net
            // (ABC)" gives start 5 and length 3, hence "ABC".
            var start = ethercatMwProjectPath.LastIndexOf("(", StringComparison.Ordinal) + 1;
            var end = ethercatMwProjectPath.Length - start - 1;

            if (end > 0)
            {
                ethercatMwProjectPath = ethercatMwProjectPath.Substring(start, end);
            }

            return ethercatMwProjectPath;
        }

        #endregion
    }
}
