/*
 * Moves item data objects between the application and the system clipboard as encrypted XML text.
 * The Copy overloads serialize through VPDataObjectXmlSerializer, add an ISCOPY configuration to
 * component objectData nodes, encrypt the XML string and put it on the clipboard. Pasting runs the
 * other way: clipboard text is decrypted only when recognised as encrypted, then parsed, and
 * ExtractStream loads it through a temporary XML data connection into a VPItemDataObject tree.
 * That connection's id, data context and accessor are instance fields that ExtractStream sets and
 * then disconnects in its finally block. Failures are stored in LastError and reported as false or
 * null results rather than thrown.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.Linq;
using System.Drawing;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.Controls.Language;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPManagement.DragDropManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize;
using Clipboard = System.Windows.Clipboard;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPManagement.Interface;
using Infragistics.Controls.Grids;
using static Pelnolia.VPSystem.VPManagement.VPAccessorDataContext;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using System.Collections.Generic;
using Pelnolia.Controls.Properties;
using System.IO;
using System.IO.Compression;
using System.Windows.Media.Imaging;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;


namespace Pelnolia.Controls.Implementations.ClipboardImpl
{
    public class VPClipboardProvider : IVPClipboardProvider
    {
        #region Singleton

        /// <summary>
        /// Single shared instance, since the constructor is private; every caller shares the
        /// ConnectionId, XmlDataContext and Accessor fields that ExtractStream sets.
        /// </summary>
        public static VPClipboardProvider Instance = new VPClipboardProvider();

        #endregion

        /// <summary>
        /// Looked up from VPBindingManager on every access rather than cached.
        /// </summary>
        private IVPDataManagement DataManagement
        {
            get { return VPBindingManager.Instance.DataManagement; }
        }

        /// <summary>
        /// Id of the temporary XML connection opened by EstablishConnectorToXmlStorage;
        /// ExtractStream disconnects it and resets it to Guid.Empty.
        /// </summary>
        private Guid ConnectionId { get; set; }

        private IVPXmlDataContext XmlDataContext { get; set; }

        private IVPDataAccessor Accessor { get; set; }
        /// <summary>
        /// Set by the catch blocks of Copy, GetContent, GetCopyPasteWrapper and SetContent; Copy
        /// and Paste clear it first, the other methods do not.
        /// </summary>
        public IVPException LastError { get; private set; }

        private VPClipboardProvider()
        {
        }

        /// <summary>
        /// For Content and Text any plain text on the clipboard counts, whether or not it is
        /// encrypted application data.
        /// </summary>
        public bool HasClipboardData(EVPClipboardFormat targetFormat)
        {
            return GetContent(targetFormat) != null;
        }

        /// <summary>
        /// Reads the text of the Content format; a missing, non-string or empty value gives false
        /// before the encryption check runs.
        /// </summary>
        public bool HasEncryptedClipboardData()
        {
            string content = GetContent(EVPClipboardFormat.Content) as string;

            return !string.IsNullOrEmpty(content) && content.IsSourceEncrypted();
        }

        public bool Copy(IVPItem source)
        {
            if(source == null)
                return false;

            return Copy(serializer => serializer.SerializeDataObjectStructureToXml(source.ItemData));
        }

        public bool Copy(IVPItemDataObject source)
        {
            if(source == null)
                return false;

            return Copy(serializer => serializer.SerializeDataObjectStructureToXml(source));
        }

        /// <summary>
        /// Encrypts and stores the element as given, without going through SetCopyFlag; a null
        /// source returns false and leaves LastError null.
        /// </summary>
        public bool Copy(XElement source)
        {
            LastError = null;

            try
            {
                if(source != null)
                {
                    Clipboard.SetDataObject(source.ToString().Encrypt());
                    return true;
                }
            }
            catch(Exception ex)
            {
                var error = new VPSystemException(this, "::Copy",
                                                  VPControlsLanguageManager.Instance.GetText(80000003));
                error.MessageDetail = ex.Message;
                LastError = error;
            }

            return false;
        }

        /// <summary>
        /// configNamePredicate is passed unchanged to the serializer.
        /// </summary>
        public bool Copy(IVPItem source, Func<string, bool> configNamePredicate)
        {
            if(source == null)
                return false;

            return Copy(serializer => serializer.SerializeDataObjectStructureToXml(source.ItemData, configNamePredicate));
        }

        /// <summary>
        /// The wrapper calls back once per item data object it holds; each is serialized with the
        /// predicate and only the Root element of the result is handed back to it.
        /// </summary>
        public bool Copy(VPComponentCopyPasteWrapper source, Func<string, bool> configNamePredicate)
        {
            if(source == null)
                return false;

            return
                Copy(
                     serializer =>
                     source.Serialize(itemDataObject => serializer.SerializeDataObjectStructureToXml(itemDataObject, configNamePredicate).Root));
        }

        /// <summary>
        /// Shared core of the Copy overloads. It creates a serializer, lets the delegate produce
        /// the XML, marks copies, then stores the encrypted text. A null result returns false, and
        /// any exception becomes LastError with text 80000003 and the exception message as detail.
        /// </summary>
        private bool Copy(Func<VPDataObjectXmlSerializer, XContainer> serialize)
        {
            LastError = null;
            try
            {
                var s = new VPDataObjectXmlSerializer(string.Empty);

                var xml = serialize(s);

                // Only the first node is passed to SetCopyFlag; sibling nodes at the top level are
                // not marked.
                if(xml?.FirstNode is XElement)
                    SetCopyFlag((XElement)xml.FirstNode);

                if(xml != null)
                {
                    Clipboard.SetDataObject(xml.ToString().Encrypt());
                    
                    return true;
                }
            }
            catch(Exception ex)
            {
                var error = new VPSystemException(this, "::Copy",
                                                  VPControlsLanguageManager.Instance.GetText(80000003));
                error.MessageDetail = ex.Message;
                LastError = error;
            }

            return false;
        }

        /// <summary>
        /// Recursive walk over the element tree. Each objectData element with sort "elementary" and
        /// class "component" that has a configurations child loses its existing ISCOPY entries and
        /// receives one new entry, so repeated copies leave exactly one. A matching element without
        /// a configurations child gets nothing.
        /// </summary>
        private void SetCopyFlag(XElement element)
        {
            if(element.Name == "objectData" && element.Attribute("sort")?.Value == "elementary" && element.Attribute("class")?.Value == "component")
            {
                var configurations = element.Nodes().OfType<XElement>().FirstOrDefault(p => p.Name == "configurations");

                if(configurations != null)
                {
                    // Materialised with ToList so that removing the items does not change the
                    // sequence while it is being enumerated.
                    var exists = configurations.Nodes().OfType<XElement>().Where(p => p.Attribute("name")?.Value == "ISCOPY").ToList();

                    if(exists.Any())
                    {
                        foreach(var item in exists)
                            item.Remove();
                    }

                    var iscopy = new XElement("configuration");

                    // New upper-case GUIDs are generated on every copy, so ids never carry over
                    // from an earlier copy.
                    iscopy.Add(new XAttribute("id", Guid.NewGuid().ToString().ToUpper()));
                    iscopy.Add(new XAttribute("link", "-1"));
                    iscopy.Add(new XAttribute("name", "ISCOPY"));
                    iscopy.Add(new XAttribute("value_type", 4));
                    iscopy.Add(new XAttribute("value", 1));
                    iscopy.Add(new XAttribute("v_value", 1));
                    iscopy.Add(new XAttribute("x_value", ""));
                    iscopy.Add(new XAttribute("description_id", Guid.NewGuid().ToString().ToUpper()));
                    iscopy.Add(new XAttribute("description_tag", "id"));
                    iscopy.Add(new XAttribute("description_tag_id", 0));
                    iscopy.Add(new XAttribute("description_text", "ISCOPY"));

                    configurations.Add(iscopy);
                }
            }

            // Recursion covers every child element, matching or not, so components nested under
            // non-component nodes are marked too.
            foreach(var xe in element.Nodes().OfType<XElement>())
                SetCopyFlag(xe);
        }

        /// <summary>
        /// Pastes the decrypted clipboard object into the target. TestAddItem must approve it
        /// first. A project target gets the active project's FreePlcName as the new item's name and
        /// refreshes its user interface. Other targets succeed when AddItem returns non-null. A
        /// read failure surfaces in LastError through GetContent.
        /// </summary>
        public bool Paste(IVPItem target)
        {
            LastError = null;

            if(target == null)
                return false;

            var clipboardData = GetContent();

            if(clipboardData == null)
                return false;

            // Read before the item is added, and read even when the target is not a project.
            var plcName = VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectSolution.ActiveProject.FreePlcName;

            if(!target.TestAddItem(clipboardData))
                return false;

            if(target is IVPProject project)
            {
                var item = project.AddItem(clipboardData);

                if(item == null)
                    return false;

                item.Name = plcName;
                project.UpdateUserInterface();

                return true;
            }

            return target.AddItem(clipboardData) != null;
        }

        /// <summary>
        /// Returns null for empty text and for text that fails the keyed encryption check, so plain
        /// text never reaches Decrypt. Exceptions from Decrypt are not caught here and pass to the
        /// caller.
        /// </summary>
        public string GetDecryptedContentAsString()
        {
            string content = GetContent(EVPClipboardFormat.Content) as string;

            if(string.IsNullOrEmpty(content))
                return null;

            return content.IsSourceEncrypted("<encryption-key>") ? content.Decrypt() : null;
        }
        
        /// <summary>
        /// Decrypts, parses and builds the data object. Decrypt, parse and extraction errors become
        /// LastError with text 80000004, and null is returned.
        /// </summary>
        public IVPItemDataObject GetContent()
        {
            try
            {
                var content = GetDecryptedContentAsString();

                if (string.IsNullOrEmpty(content))
                    return null;

                return ExtractStream(XElement.Parse(content));
            }
            catch (Exception ex)
            {
                var error = new VPSystemException(
                    this, "::Copy", VPControlsLanguageManager.Instance.GetText(80000004));
                error.MessageDetail = ex.Message;
                LastError = error;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the clipboard has no text. A decrypt error is recorded in LastError,
        /// and content then stays null.
        /// </summary>
        public VPComponentCopyPasteWrapper GetCopyPasteWrapper()
        {
            if (string.IsNullOrEmpty(GetContent(EVPClipboardFormat.Content) as string))
                return null;

            string content = null;

            try
            {
                content = GetDecryptedContentAsString();
            }
            catch (Exception ex)
            {
                var error = new VPSystemException(
                    this, "::Copy", VPControlsLanguageManager.Instance.GetText(80000004));
                error.MessageDetail = ex.Message;
                LastError = error;
            }

            if(!string.IsNullOrEmpty(content))
            {
                // ExtractStream is passed as the callback, so each item in the wrapper opens and
                // closes its own temporary connection.
                return VPComponentCopyPasteWrapper.Deserialize(XElement.Parse(content), ExtractStream);
            }

            return null;
        }
        
        public object GetContent(EVPClipboardFormat targetFormat)
        {
            return GetContentFromClipboard(targetFormat);
        }

        /// <summary>
        /// Places the object unchanged; with persistent true, WPF keeps the data on the clipboard
        /// after the application exits.
        /// </summary>
        public bool SetContent(object content, bool persistent = true)
        {
            try
            {
                Clipboard.SetDataObject(content, persistent);
                return true;
            }
            catch (Exception ex)
            {
                var error = new VPSystemException(
                    this, "::SetContent", VPControlsLanguageManager.Instance.GetText(80000005));
                error.MessageDetail = ex.Message;
                LastError = error;
            }

            return false;
        }

        public bool SetContent(object content, EVPClipboardFormat format, bool persistent = true)
        {
            try
            {
                DataObject data = new DataObject();
                // The third argument lets WPF auto-convert the data into related formats.
                data.SetData(TranslateFormat(format), content, true);
                Clipboard.SetDataObject(data, persistent);
                return true;
            }
            catch (Exception ex)
            {
                var error = new VPSystemException(
                    this, "::SetContent", VPControlsLanguageManager.Instance.GetText(80000005));
                error.MessageDetail = ex.Message;
                LastError = error;
            }

            return false;
        }

        /// <summary>
        /// Reads only the requested format, with no fallback to another one; a missing data object
        /// or format yields null. Content and Text both read DataFormats.Text, and the text cases
        /// give null when the stored value is not a string.
        /// </summary>
        private static object GetContentFromClipboard(EVPClipboardFormat targetFormat)
        {
            IDataObject data = Clipboard.GetDataObject();

            if(data != null)
            {
                switch (targetFormat)
                {
                    case EVPClipboardFormat.Content:
                    case EVPClipboardFormat.Text:
                        if (data.GetDataPresent(DataFormats.Text))
                            return data.GetData(DataFormats.Text) as string;
                        break;
                    case EVPClipboardFormat.UnicodeText:
                        if (data.GetDataPresent(DataFormats.UnicodeText))
                            return data.GetData(DataFormats.UnicodeText) as string;
                        break;
                    case EVPClipboardFormat.Image:
                        if (data.GetDataPresent(DataFormats.Bitmap))
                        {
                            var image = data.GetData(DataFormats.Bitmap);
                            // A System.Drawing.Bitmap is returned as is; a WPF BitmapSource is
                            // converted; any other type ends as null, because ToBitmap receives
                            // null.
                            return image as Bitmap ?? ToBitmap(image as BitmapSource);
                        }
                        break;
                    case EVPClipboardFormat.HTML:
                        if (data.GetDataPresent(DataFormats.Html))
                            return data.GetData(DataFormats.Html);
                        break;
                    case EVPClipboardFormat.RTF:
                        if (data.GetDataPresent(DataFormats.Rtf))
                            return data.GetData(DataFormats.Rtf);
                        break;
                    case EVPClipboardFormat.CSV:
                        if (data.GetDataPresent(DataFormats.CommaSeparatedValue))
                            return data.GetData(DataFormats.CommaSeparatedValue);
                        break;
                    case EVPClipboardFormat.WAV:
                        if (data.GetDataPresent(DataFormats.WaveAudio))
                            return data.GetData(DataFormats.WaveAudio);
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Encodes the source as BMP into memory and reads it back. The outer Bitmap copies the
        /// pixels because a GDI+ Bitmap built from a stream needs that stream to stay open, and
        /// this one is disposed on return.
        /// </summary>
        private static Bitmap ToBitmap(BitmapSource source)
        {
            if (source == null)
                return null;

            using (var stream = new MemoryStream())
            {
                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);
                stream.Position = 0;

                using (var image = new Bitmap(stream))
                    return new Bitmap(image);
            }
        }

        /// <summary>
        /// Same mapping as GetContentFromClipboard, used for writing; unknown values fall back to
        /// Text.
        /// </summary>
        private static string TranslateFormat(EVPClipboardFormat targetFormat)
        {
            switch (targetFormat)
            {
                case EVPClipboardFormat.Content:
                case EVPClipboardFormat.Text:
                    return DataFormats.Text;
                case EVPClipboardFormat.UnicodeText:
                    return DataFormats.UnicodeText;
                case EVPClipboardFormat.Image:
                    return DataFormats.Bitmap;
                case EVPClipboardFormat.HTML:
                    return DataFormats.Html;
                case EVPClipboardFormat.RTF:
                    return DataFormats.Rtf;
                case EVPClipboardFormat.CSV:
                    return DataFormats.CommaSeparatedValue;
                case EVPClipboardFormat.WAV:
                    return DataFormats.WaveAudio;
                default:
                    return DataFormats.Text;
            }
        }

        /// <summary>
        /// Opens the temporary connection, adds the node to its storage and reads back the root. It
        /// sets the accessor context from the class attribute, then creates and initialises the
        /// data object tree. Unknown class values leave Context as the accessor had it. Exceptions
        /// are not caught, but cleanup still runs. Any failing step returns null.
        /// </summary>
        public IVPItemDataObject ExtractStream(XNode stream)
        {
            try
            {
                if (EstablishConnectorToXmlStorage())
                {
                    XmlDataContext = DataManagement[ConnectionId][EVPBindingType.Xml] as IVPXmlDataContext;
                    Accessor = DataManagement.GetAccessor(ConnectionId, EVPBindingType.Xml);

                    if (XmlDataContext != null && Accessor != null)
                    {
                        XmlDataContext.Storage.Add(stream);
                        XElement node = XmlDataContext.Parser.Root(XmlDataContext.Storage);

                        switch (
                            XmlDataContext.Parser.GetXmlElementObjectDataAttribut(node,
                                                                                    "class"))
                        {
                            case "item":
                                Accessor.Context = EVPDataSourceBaseContext.Item;
                                break;
                            case "device":
                                Accessor.Context = EVPDataSourceBaseContext.Device;
                                break;
                            case "component":
                                Accessor.Context = EVPDataSourceBaseContext.Component;
                                break;
                            case "element":
                                Accessor.Context = EVPDataSourceBaseContext.Element;
                                break;
                        }

                        if (node != null)
                        {
                            VPItemDataObject data = VPItemDataObjectFactory.Instance.CreateDataObject(Accessor, node);

                            // Creation, Init(-1) and ReadSubElements must all succeed; only then
                            // is the root marked NotModified and returned.
                            if (data != null && data.Init(-1) && ReadSubElements(data))
                            {
                                data.Status = EVPItemStatus.NotModified;

                                return data;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on success, failure and exception alike, so the returned object outlives
                // its connection.
                if (DataManagement.Exists(ConnectionId))
                {
                    DataManagement.DisConnect(ConnectionId);
                    ConnectionId = Guid.Empty;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a connection configuration from the XmlConnection resource and empties the source
        /// attribute of each binding named xmlStorage. If ExtractNode fails, no connection is made
        /// and the result depends on whatever ConnectionId already holds.
        /// </summary>
        private bool EstablishConnectorToXmlStorage()
        {
            IVPConfigurationNode c = VPBindingManager.Instance.ConfigurationManager.CreateConfigurationNode();

            XDocument xmlXDocument = XDocument.Parse(Resources.XmlConnection);

            if (c.ExtractNode(xmlXDocument))
            {
                foreach (IVPConfigurationNode node in c.GetNodesByName("binding").Where(nd => nd.GetAttributByName("name") == "xmlStorage").Where(node => node.Attributes.ContainsKey("source")))
                {
                    node.Attributes["source"] = string.Empty;
                }

                ConnectionId = DataManagement.Connect(c, false);
            }

            return DataManagement.Exists(ConnectionId);
        }

        /// <summary>
        /// Marks every sub object NotModified. Objects in Element context are initialised with
        /// Init(-1), while all others are recursed into without their own Init. Because &amp;= does
        /// not short-circuit, all siblings are still visited after a failure, and the result is
        /// false if any one failed; null input gives false.
        /// </summary>
        private static bool ReadSubElements(IVPItemDataObject data)
        {
            bool status = true;

            if (data == null)
                return false;

            foreach (IVPItemDataObject subItem in data.SubObjects)
            {
                subItem.Status = EVPItemStatus.NotModified;

                if (subItem.Accessor.Context != EVPDataSourceBaseContext.Element)
                    status &= ReadSubElements(subItem);
                else
                    status &= subItem.Init(-1);
            }

            return status;
        }
    }
}
