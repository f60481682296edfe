/*
 * Maps emergency error reports to readable messages, using rule entries read from XML files in the
 * EEC folder under the language manager's start directory. Load must run first. It fills one list
 * that GetErrorMessage then scans in load order. A rule matches on the error code plus any vendor,
 * product and revision it names. Its text comes either from the language manager or from the file
 * itself. Instance creates the single manager lazily.
 */
namespace EcResources
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    using EcResources.Language;
    using EcResources.Logger;

    public class EcEecManager
    {
        #region Constants

        private const string EmergencyErrorRelativePath = @"EEC";

        #endregion

        #region Static Fields

        private static EcEecManager _instance;

        #endregion

        #region Fields

        /// <summary>
        /// Rules in the order they were read; when several rules match the same error, the earliest
        /// one with a non-empty text wins.
        /// </summary>
        private readonly List<EecFile> _eecFiles;

        #endregion

        #region Static Properties

        public static EcEecManager Instance
        {
            get { return _instance ?? (_instance = new EcEecManager()); }
        }

        public static string EmergencyErrorPath
        {
            // Built with backslash separators and a trailing one, for example StartDirectory\EEC\.
            get { return EcLanguageManager.StartDirectory + @"\" + EmergencyErrorRelativePath + @"\"; }
        }

        #endregion

        #region Constructors and Destructors

        private EcEecManager()
        {
            _eecFiles = new List<EecFile>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the text of the first matching rule, formatted with the error's fields, or null
        /// if no matching rule yields a non-empty text.
        /// </summary>
        public string GetErrorMessage(EmergencyError eec)
        {
            foreach (EecFile file in _eecFiles)
            {
                if (file.ErrorCode != eec.ErrorCode)
                {
                    continue;
                }
                // A null VendorId, ProductCode or RevisionNo in a rule accepts any value in that
                // field; only the error code is always compared.
                if (file.VendorId != null && eec.VendorId != file.VendorId)
                {
                    continue;
                }
                if (file.ProductCode != null && eec.ProductCode != file.ProductCode)
                {
                    continue;
                }
                if (file.RevisionNo != null && eec.RevisionNo != file.RevisionNo)
                {
                    continue;
                }

                // A positive LangId takes the text from the language manager; zero or a negative
                // value uses the inline text. An empty result keeps the search going with later
                // rules.
                string text = file.LangId > 0 ? EcLanguageManager.Instance[file.LangId].Text : file.Text;

                if (!string.IsNullOrEmpty(text))
                {
                    // Five data placeholders are always supplied, and bytes absent from eec.Data
                    // stay zero, so Data {0x12, 0x34} gives 12 34 00 00 00.
                    var data = new byte[5];
                    if (eec.Data != null)
                    {
                        for (int i = 0; i < eec.Data.Length; i++)
                        {
                            data[i] = eec.Data[i];
                        }
                    }
                    // Placeholders are {0} station address, {1} error code, {2} error register,
                    // and {3} to {7} the data bytes.
                    return string.Format(
                            text, eec.StationAddress, eec.ErrorCode, eec.ErrorRegister, data[0], data[1], data[2], data[3], data[4]);
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces all rules with those from the EEC folder. A missing folder returns true and
        /// leaves no rules. On the first file that fails, it logs the exception and returns false,
        /// keeping rules read so far and skipping the remaining files.
        /// </summary>
        public bool Load()
        {
            _eecFiles.Clear();
            if (Directory.Exists(EmergencyErrorPath))
            {
                foreach (string path in Directory.GetFiles(EmergencyErrorPath))
                {
                    try
                    {
                        using (XmlReader xml = XmlReader.Create(path))
                        {
                            xml.MoveToContent();
                            while (xml.Read())
                            {
                                if (xml.NodeType != XmlNodeType.Element)
                                    continue;
                                if (xml.Name != "error")
                                    continue;

                                EecFile file = new EecFile();
                                string vendorId = xml.GetAttribute("vendorId");
                                if (!string.IsNullOrEmpty(vendorId))
                                {
                                    // Vendor, product and revision are parsed as decimal. An empty
                                    // or missing attribute leaves the field null, which makes it a
                                    // wildcard.
                                    file.VendorId = uint.Parse(vendorId); 
                                }
                                string productCode = xml.GetAttribute("productCode");
                                if (!string.IsNullOrEmpty(productCode))
                                {
                                    file.ProductCode = uint.Parse(productCode); 
                                }
                                string revisionNo = xml.GetAttribute("revisionNo");
                                if (!string.IsNullOrEmpty(revisionNo))
                                {
                                    file.RevisionNo = uint.Parse(revisionNo); 
                                }
                                string errorCode = xml.GetAttribute("code");
                                if (!string.IsNullOrEmpty(errorCode))
                                {
                                    // The code is hexadecimal, so "8130" becomes 0x8130; without
                                    // the attribute the code stays 0.
                                    file.ErrorCode = ushort.Parse(errorCode, NumberStyles.HexNumber); 
                                }
                                file.Text = xml.GetAttribute("text");
                                string languageId = xml.GetAttribute("langid");
                                if (!string.IsNullOrEmpty(languageId))
                                {
                                    file.LangId = int.Parse(languageId); 
                                }
                                _eecFiles.Add(file);
                            } 
                        }
                    }
                    catch (Exception exception)
                    {
                        LogManager.GlobalLogger.LogException("EcEecManager.Load()", exception);
                        return false;
                    }
                }
            }
            return true;
        }

        private class EecFile
        {
            #region Public Fields

            public ushort ErrorCode;

            public uint? VendorId;

            public uint? ProductCode;

            public uint? RevisionNo;

            public string Text;

            public int LangId;

            #endregion
        }

        /// <summary>
        /// The reported error that GetErrorMessage looks up; the first bytes of Data fill the {3}
        /// to {7} placeholders.
        /// </summary>
        public class EmergencyError
        {
            #region Public Fields

            public ushort ErrorCode;
            public byte ErrorRegister;
            public byte[] Data;
            public ushort StationAddress;
            public uint VendorId;
            public uint ProductCode;
            public uint RevisionNo;
            #endregion
        }
        #endregion
    }
}
