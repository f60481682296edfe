/*
 * Builds a GSDML document for a device whose slots are described by transfer regions, starting
 * from two embedded XML resources. One is a base device template; the other is an extensions file
 * that supplies prototype nodes for input and output modules, texts and module references.
 * CreateGsdmlStreamForConfig clones these prototypes for each region, fills in slot numbers, ids,
 * lengths and text ids, and imports them into the base document. CreateGsdmlFileForConfig writes
 * that document to disk and copies an embedded bitmap beside it. Failures are logged through
 * SetErrorMessage and reported as null or false instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPException;
using Pelnolia.Fieldbus.VPGsdmlParser.Languages;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlWriter
{
    /// <summary>
    /// Gsdml writer supports the export of device configurations as a gsdml file, it supports simple modules as output, inputs, outputs and modular device main configurations
    /// </summary>
    public class VPGsdmlWriter
    {
        /// <summary>
        /// Prefix of the manifest resource names for the embedded templates and bitmap. It must
        /// match the namespace and folder under which the resources are compiled, or
        /// GetManifestResourceStream returns null.
        /// </summary>
        private const string AssemblyPath = "Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlWriter";

        /// <summary>
        /// converts a given XmlDocument to an XDocument
        /// </summary>
        /// <param name="xmlDoc">XmlDocument</param>
        /// <returns>XDocument</returns>
        public XDocument ConvertToXdocument(XmlDocument xmlDoc)
        {
            using (var xmlReader = new XmlNodeReader(xmlDoc))
            {
                // Positions the reader on the root element so XDocument.Load starts from the
                // document content.
                xmlReader.MoveToContent();
                return XDocument.Load(xmlReader);
            }
        }

        /// <summary>
        /// Creates a Gsdml xml stream that incorporated gsdml templates and inserted configuration
        /// </summary>
        /// <param name="transferRegions"></param>
        /// <param name="deviceName"></param>
        /// <returns>xml data as a xmlDocument or null</returns>
        public XmlDocument CreateGsdmlStreamForConfig(List<VPGsdmlTransferRegion> transferRegions, string deviceName)
        {
            var modifierConfig = typeof(VPGsdmlWriter).Assembly.GetManifestResourceStream($"{AssemblyPath}.Gsdml_Template_Extensions.xml");
            var modifierGSDFile = typeof(VPGsdmlWriter).Assembly.GetManifestResourceStream($"{AssemblyPath}.I_Device_Gsdml_Template.xml");
            // A missing resource returns null without logging, unlike failures inside the try
            // block.
            if (modifierConfig == null || modifierGSDFile == null)
            {
                return null;
            }

            try
            {
                var gsdFile = new XmlDocument();
                gsdFile.Load(modifierGSDFile);

                //extend file with new entries, here we fix module families because of growing number of entries
                //and namespaces which cannot be extracted to extra xml files
                var productFamiliyNode = gsdFile.GetElementsByTagName("Family")[0];
                // GetElementsByTagName matches by qualified name. If the template lacks an
                // element, indexing yields null and the following access throws, which the catch
                // turns into a logged error and a null result.
                var useableModulesNode = gsdFile.GetElementsByTagName("UseableModules")[0];
                var moduleListNode = gsdFile.GetElementsByTagName("ModuleList")[0];
                var externTextListNode = gsdFile.GetElementsByTagName("ExternalTextList")[0];
                var daParams = gsdFile.GetElementsByTagName("DeviceAccessPointItem");
                // Slot 0 plus one slot per region, so with three regions PhysicalSlots becomes
                // "0..3". transferRegions must be non-null, because Count is read here before the
                // empty check below.
                daParams[0].Attributes["PhysicalSlots"].Value = $"0..{transferRegions.Count}";
                productFamiliyNode.Attributes["ProductFamily"].Value = "PELNOLIA SLIO System";


                //Prepare xml document because of heavy namespacing problems

                var doc = new XmlDocument();
                doc.Load(modifierConfig);
                XmlNode root = doc.DocumentElement;

                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                // Elements of the extensions file are in the GSDML device profile namespace, so
                // XPath queries need a bound prefix; unprefixed names would match only elements
                // without a namespace.
                ns.AddNamespace("sp", "http://www.profibus.com/GSDML/2003/11/DeviceProfile");

                // Prototype nodes, each the first match anywhere below the root. Every use below
                // clones them, so the prototypes stay unchanged for the next region.
                XmlNode outputModuleNode = root.SelectSingleNode("//sp:OutputItem//sp:ModuleItem", ns);
                XmlNode inputModuleNode = root.SelectSingleNode("//sp:InputItem//sp:ModuleItem", ns);
                XmlNode textModuleNode = root.SelectSingleNode("//sp:TextItem//sp:Text", ns);
                XmlNode moduleReferenceNode = root.SelectSingleNode("//sp:ModuleItemRef", ns);

                // Every language text list under ExternalTextList receives the device name text.
                // The clone belongs to the extensions document, so ImportNode copies it into
                // gsdFile first, because AppendChild rejects nodes from another document.
                foreach (XmlNode moduleInfoNode in externTextListNode.ChildNodes)
                {
                    XmlNode textModuleInfoNode = textModuleNode.Clone();
                    textModuleInfoNode.Attributes["TextId"].Value = "TID_Name_DAP_1";
                    textModuleInfoNode.Attributes["Value"].Value = deviceName;
                    moduleInfoNode.AppendChild(gsdFile.ImportNode(textModuleInfoNode, true));
                }

                // With no regions, the module list elements are removed and the loop below adds
                // nothing.
                if (transferRegions == null || transferRegions.Count == 0)
                {
                    useableModulesNode.ParentNode.RemoveChild(useableModulesNode);
                    moduleListNode.ParentNode.RemoveChild(moduleListNode);
                }

                foreach (VPGsdmlTransferRegion transferRegion in transferRegions)
                {
                    #region apply to UseableModules

                    // Module reference for the slot: slot 2 sets both ModuleItemTarget and
                    // FixedInSlots to "2", matching the module ID assigned below.
                    XmlNode moduleRefItem = moduleReferenceNode.Clone();
                    moduleRefItem.Attributes["ModuleItemTarget"].Value = transferRegion.SlotNo.ToString();
                    moduleRefItem.Attributes["FixedInSlots"].Value = transferRegion.SlotNo.ToString();
                    useableModulesNode.AppendChild(gsdFile.ImportNode(moduleRefItem, true));

                    #endregion

                    #region add module to modulelist

                    // A region with IsDeviceOutput true is built from the InputItem prototype,
                    // otherwise from the OutputItem prototype; BuildName labels them IN and OUT to
                    // match.
                    XmlNode module = (transferRegion.IsDeviceOutput ? inputModuleNode : outputModuleNode).Clone();

                    //adjust module attributes
                    module.Attributes["ID"].Value = transferRegion.SlotNo.ToString();
                    // The per-slot text ids, TID_Name_Mod_2 and TID_Infotext_Mod_2 for slot 2, are
                    // the same ids the text loop below defines, so the names resolve in every
                    // language list. A device output of 16 bytes gets order number "092-V00016".
                    module.SelectSingleNode("//sp:ModuleInfo//sp:Name", ns).Attributes["TextId"].Value =
                        $"TID_Name_Mod_{transferRegion.SlotNo}";
                    module.SelectSingleNode("//sp:ModuleInfo//sp:InfoText", ns).Attributes["TextId"].Value =
                        $"TID_Infotext_Mod_{transferRegion.SlotNo}";
                    module.SelectSingleNode("//sp:ModuleInfo//sp:OrderNumber", ns).Attributes["Value"].Value =
                        BuildOrderNumber(transferRegion.IsDeviceOutput, transferRegion.Length);

                    //adjust virtual submodule attributes
                    module.SelectSingleNode("//sp:VirtualSubmoduleItem", ns).Attributes["ID"].Value =
                        transferRegion.IdSubmoduleItem;
                    // X8 writes eight uppercase hex digits, so 255 becomes "0x000000FF".
                    module.SelectSingleNode("//sp:VirtualSubmoduleItem", ns).Attributes["SubmoduleIdentNumber"].Value =
                        $"0x{transferRegion.SubmoduleIdentNumber:X8}";
                    // TypeString picks the IOData child element for the direction; the data length
                    // and the submodule name text id go onto its DataItem.
                    module.SelectSingleNode("//sp:VirtualSubmoduleItem//sp:IOData//sp:" + transferRegion.TypeString(transferRegion.IsDeviceOutput) + "//sp:DataItem", ns).Attributes["Length"].Value =
                        transferRegion.Length.ToString();
                    module.SelectSingleNode("//sp:VirtualSubmoduleItem//sp:IOData//sp:" + transferRegion.TypeString(transferRegion.IsDeviceOutput) + "//sp:DataItem", ns).Attributes["TextId"].Value =
                        transferRegion.TextIdSubmoduleName;
                    module.SelectSingleNode("//sp:VirtualSubmoduleItem//sp:ModuleInfo//sp:Name", ns).Attributes["TextId"].Value =
                        transferRegion.TextIdSubmoduleName;
                    module.SelectSingleNode("//sp:VirtualSubmoduleItem//sp:ModuleInfo//sp:InfoText", ns).Attributes["TextId"].Value =
                        transferRegion.TextIdInfoText;

                    moduleListNode.AppendChild(gsdFile.ImportNode(module, true));

                    #endregion

                    #region adjust source texts

                    // For each language list, four texts are added per region: submodule name,
                    // submodule info text, slot module name and slot module description. Their ids
                    // match those assigned to the module above.
                    foreach (XmlNode moudeListItemChild in externTextListNode.ChildNodes)
                    {
                        //name of virtual submodule
                        XmlNode infoText = textModuleNode.Clone();
                        infoText.Attributes["TextId"].Value = transferRegion.TextIdSubmoduleName;
                        infoText.Attributes["Value"].Value = transferRegion.SubmoduleName(transferRegion.IsDeviceOutput);
                        moudeListItemChild.AppendChild(gsdFile.ImportNode(infoText, true));

                        //infotext of virtual submodule
                        infoText = textModuleNode.Clone();
                        infoText.Attributes["TextId"].Value = transferRegion.TextIdInfoText;
                        infoText.Attributes["Value"].Value = transferRegion.InfoText;
                        moudeListItemChild.AppendChild(gsdFile.ImportNode(infoText, true));

                        //name of slot module
                        infoText = textModuleNode.Clone();
                        infoText.Attributes["TextId"].Value = $"TID_Name_Mod_{transferRegion.SlotNo}";
                        infoText.Attributes["Value"].Value = BuildName(transferRegion.IsDeviceOutput, transferRegion.Length);
                        moudeListItemChild.AppendChild(gsdFile.ImportNode(infoText, true));

                        //infotext of slot module
                        infoText = textModuleNode.Clone();
                        infoText.Attributes["TextId"].Value = $"TID_Infotext_Mod_{transferRegion.SlotNo}";
                        infoText.Attributes["Value"].Value = BuildDescription(transferRegion.IsDeviceOutput, transferRegion.Length);
                        moudeListItemChild.AppendChild(gsdFile.ImportNode(infoText, true));
                    }

                    #endregion
                }

                modifierConfig.Close();
                modifierGSDFile.Close();
                return gsdFile;
            }
            catch (Exception ex)
            {
                // Any exception while building is logged, and the method falls through to return
                // null.
                SetErrorMessage(VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500033, "Erstellen der Gsdml Datei ist fehlgeschlagen: ") + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Creates a Gsdml xml file that incorporated gsdml templates and inserted configuration
        /// </summary>
        /// <param name="transferRegions"></param>
        /// <param name="outputPath"></param>
        /// <param name="deviceName"></param>
        /// <returns>true/false</returns>
        public bool CreateGsdmlFileForConfig(List<VPGsdmlTransferRegion> transferRegions, string outputPath, string deviceName)
        {
            // A null document means either building failed, which was logged, or a template
            // resource was missing, which was not.
            var gsdFile = CreateGsdmlStreamForConfig(transferRegions, deviceName);

            if (gsdFile == null)
            {
                return false;
            }

            try
            {
                var settings = new XmlWriterSettings { Indent = true };
                // The XML is written and closed before the bitmap step, so a failure there still
                // leaves the XML file on disk.
                var fileStream = XmlWriter.Create(outputPath, settings);
                gsdFile.WriteTo(fileStream);
                fileStream.Flush();
                fileStream.Close();

                //Save Image
                const string imageName = "GSDML-022B-0101-IDevice.bmp";
                // Bitmap resource copied next to the output file under a fixed name.
                var imageStream = typeof(VPGsdmlWriter).Assembly.GetManifestResourceStream($"{AssemblyPath}.{imageName}");
                var path = Path.GetDirectoryName(outputPath);

                // GetDirectoryName returns null for a root path, so no image is written and false
                // is returned even though the XML file exists.
                if (path == null)
                    return false;

                // An existing image with the same name is kept and counts as success.
                if (File.Exists(Path.Combine(path, imageName)))
                    return true;

                var fileImageStream = File.OpenWrite(Path.Combine(path, imageName));
                imageStream?.CopyTo(fileImageStream);
                fileImageStream.Flush();
                fileImageStream.Close();
                imageStream?.Close();
                return true;
            }
            catch (Exception ex)
            {
                SetErrorMessage(VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500033, "Erstellen der Gsdml Datei ist fehlgeschlagen: ") + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Prefix 092 for device outputs and 094 otherwise, then the length padded to five digits,
        /// so (true, 16) gives "092-V00016". Lengths over 99999 keep all their digits, since
        /// PadLeft never truncates.
        /// </summary>
        private string BuildOrderNumber(bool isDeviceOutput, uint length)
        {
            return (isDeviceOutput ? "092" : "094") + "-V" + length.ToString().PadLeft(5, '0');
        }

        private string BuildName(bool isDeviceOutput, uint length)
        {
            // (true, 16) gives "092-V00016 IN 16 Byte"; device outputs are labelled IN, matching
            // the InputItem prototype used for them.
            return BuildOrderNumber(isDeviceOutput, length) + " " + (isDeviceOutput ? "IN" : "OUT") + " " + length + " Byte";
        }

        private string BuildDescription(bool isDeviceOutput, uint length)
        {
            // Chooses a localized format text by direction and substitutes the length into it with
            // string.Format.
            return isDeviceOutput
                ? string.Format(VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500036), length)
                : string.Format(VPFieldbusGsdmlParserLanguageManager.Instance.GetText(62500035), length);
        }

        private void SetErrorMessage(string message)
        {
            // Both public methods report through here, so the exception carries the same context
            // name for stream and file creation; the message is also sent to the error log.
            var exceptionVps = new VPSystemException(this, "::CreateGsdmlFileForConfig", message)
            {
                Type = EVPErrorTypes.Error
            };
            exceptionVps.Flush();

            VPLoggingFunctions.Error(this, message);
        }
    }
}
