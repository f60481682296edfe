/*
 * Checks a GSDML file against the XML schema for its version. IsSchemaValidationSuccessful takes
 * the version from the root's xsi:schemaLocation, falling back to the file name. It then loads the
 * matching embedded .xsd resources plus the xml and xmldsig helper schemas and reads the whole
 * file through a validating reader. Every problem, from the version checks or from
 * ValidationCallBack, goes through SetErrorMessage into ErrorList, and the call succeeds only if
 * that list is empty at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using Pelnolia.Fieldbus.VPGsdmlParser.Languages;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects.Schemas
{
    #region

    #endregion

    public class VPGsdmlSchemaValidator
    {
        #region Public and Private Methdos

        public bool IsSchemaValidationSuccessful(string path)
        {
            // Kept in a field so that ValidationCallBack, which receives only the event, can
            // prefix its messages with the file name.
            _filename = Path.GetFileNameWithoutExtension(path);

            //Get Schema Version
            var schemaVersionFilename = ParseGsdmlFileNameForSchemaVersion(Path.GetFileNameWithoutExtension(path))
                .ToLower();

            //Get Schema Version from file

            var doc = new XmlDocument();
            doc.Load(path);

            // Null when the root or the attribute is missing, which leaves the version content
            // empty.
            var searchString = doc.DocumentElement?.Attributes?["xsi:schemaLocation"]?.InnerText;
            var schemaVersionContent = string.Empty;
            if (searchString != null)
            {
                // Takes the text between the last '-' and the last '.':
                // '...GSDML-DeviceProfile-V2.3.xsd' gives 'V2.3', lowered to 'v2.3' to match the
                // file-name form.
                var indexStart = searchString.LastIndexOf("-", StringComparison.InvariantCultureIgnoreCase) +
                                   1;
                var indexEnd = searchString.LastIndexOf(".", StringComparison.InvariantCultureIgnoreCase);

                schemaVersionContent = searchString.Substring(indexStart, indexEnd - indexStart).ToLower();
            }

            // When both sources give a version and they differ, only a warning is raised, and the
            // schemaLocation value stays in use.
            if (schemaVersionContent != string.Empty && schemaVersionFilename != schemaVersionContent)
            {
                SetErrorMessage("::IsSchemaValidationSuccessful",
                    string.Format(
                        VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500028,
                            "Versions Information des Dateinames und in der Gsdml-Datei \'{0}\' stimmen nicht überein. Diejenige in der Gsdml-Datei wird wegen höherer Priorität verwendet."),
                        _filename), EVPErrorTypes.Warning);
            }

            // Without a version in the file, the file-name version is used; with neither,
            // validation stops with an error.
            if (schemaVersionContent == string.Empty)
            {
                if (schemaVersionFilename != string.Empty)
                {
                    schemaVersionContent = schemaVersionFilename;

                    SetErrorMessage("::IsSchemaValidationSuccessful",
                        string.Format(
                            VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500029,
                                "Es ist keine Versionsinformation in der Gsdml-Datei \'{0}\' vorhanden. Es wird stattdessen die des Dateinamens verwendet."),
                            _filename), EVPErrorTypes.Warning);
                }
                else
                {
                    SetErrorMessage("::IsSchemaValidationSuccessful",
                        string.Format(
                            VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500030,
                                "Keine Versionsinformation für die Gsdml-Datei \'{0}\' verfügbar."), _filename),
                        EVPErrorTypes.Error);

                    return false;
                }
            }
            
            // Drops the leading 'v' and parses with en-US so '.' is the decimal separator: 'v2.34'
            // gives 2.34, compared below as a decimal number.
            var version = Convert.ToDouble(schemaVersionContent.Substring(1), new CultureInfo("en-US"));



            // XML Schema Validation
            var set = new XmlSchemaSet();

#region gültige GSDML-Version:  GSDML-V2.0 - GSDML-V2.34


            // Versions above 2.34 skip schema loading and only add an error; the final check then
            // returns false.
            if (version <= 2.34)
            {
                var fileNames = Assembly.GetExecutingAssembly().GetManifestResourceNames().ToList();

                if (
                    !fileNames.Any(
                        p => p.ToLower().Contains(schemaVersionContent)))
                {
                    SetErrorMessage("::IsSchemaValidationSuccessful",
                        string.Format(
                            VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500032,
                                "Die Schema Version der Gsdml-Datei \'{0}\' ist unbekannt: Schema Version \'{1}\'"),
                            _filename, schemaVersionContent), EVPErrorTypes.Error);

                    return false;
                }

                foreach (var fileName in fileNames)
                {
                    // Picks the schema for this version plus the xml.xsd and
                    // xmldsig-core-schema.xsd helpers; the version test ignores case, the helper
                    // tests do not.
                    if (fileName.ToLower().EndsWith(schemaVersionContent + ".xsd") ||
                        fileName.EndsWith("xml.xsd") ||
                        fileName.EndsWith("xmldsig-core-schema.xsd"))
                    {
                        var strm = Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName);
                        if (strm != null)
                        {
                            var reader = new XmlTextReader(strm);

                            try
                            {
                                // A null target namespace makes the set use the schema's own;
                                // failures here are only logged and never reach ErrorList.
                                set.Add(null, reader);
                            }
                            catch (Exception ex)
                            {
                                VPLoggingFunctions.Error(null, ex.Message);
                            }
                        }
                    }
                }

                var settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = set;
                settings.ValidationEventHandler += ValidationCallBack;

                // Reading to the end drives validation; each schema problem is passed to
                // ValidationCallBack instead of being thrown.
                using (var reader1 = XmlReader.Create(path, settings))
                {
                    while (reader1.Read())
                    {
                    }
                }
            }
            else
            {
                SetErrorMessage("::IsSchemaValidationSuccessful",
                    string.Format(
                        VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500031,
                            "Die Schemaversion der Gsdml-Datei \'{0}\' ist neuer als die aktuell maximal unterstütze Version."),
                        _filename), EVPErrorTypes.Error);
            }
#endregion

            // Any entry fails the call, warnings included, since SetErrorMessage records messages
            // of every type.
            if (ErrorList.Any())
            {
                return false;
            }
 
            return true;
        }

        private void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            var type = EVPErrorTypes.Error;

            if (e.Severity == XmlSeverityType.Warning)
            {
                type = EVPErrorTypes.Warning;
            }

            SetErrorMessage("::ValidationCallBack", _filename + ": " + e.Message, type);
                
        }



        /// <summary>
        /// Splits the name on '-' and, with at least five parts, returns part 1, so
        /// 'GSDML-V2.3-A-B-C' gives 'V2.3'; fewer parts give an empty string.
        /// </summary>
        private string ParseGsdmlFileNameForSchemaVersion(string filename)
        {
            var splitedFileLineWithoutExtension = filename.Split('-').ToList();

            if (splitedFileLineWithoutExtension.Count >= 5)
            {
                return splitedFileLineWithoutExtension.ElementAt(1);
            }

            return string.Empty;
        }

        /// <summary>
        /// Each message is added to ErrorList, raised as a VPSystemException carrying its type, and
        /// logged as an error whatever its type.
        /// </summary>
        private void SetErrorMessage(string method, string message, EVPErrorTypes type)
        {
            ErrorList.Add(message);

            var ex = new VPSystemException(this, method, message) {Type = type};
            ex.Flush();

            VPLoggingFunctions.Error(null, message);

        }

        #endregion

        #region Attributes

        private string _filename = string.Empty;
        /// <summary>
        /// Public and not cleared by this class, so entries from earlier calls on the same instance
        /// remain and fail later calls.
        /// </summary>
        public List<string> ErrorList = new List<string>();

        #endregion
    }
}
