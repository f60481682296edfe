/*
 * Builds an item data object tree from an XML element by routing it through a temporary
 * XML-storage connection in the data management layer. ExtractStream opens that connection with
 * EstablishConnectorToXmlStorage and loads the node into its storage. It then sets the accessor
 * context from the root's class attribute, lets the factory create the object, and initializes it
 * and its subtree through ReadSubElements. The finally block disconnects the temporary connection
 * whenever a key was obtained and still exists. Exceptions are caught only in
 * CreateDataObjectFromXml, which stores them in LastError and returns null.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.Properties;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.Interface;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize
{
    public class VPDataObjectXmlReader
    {
        #region Properties

        /// <summary>
        /// Set only when an exception is caught and never reset on success, so it can still hold an
        /// error from an earlier call.
        /// </summary>
        public VPSystemException LastError { get; set; }

        /// <summary>
        /// Resolved from the binding manager on every access rather than cached.
        /// </summary>
        private IVPDataManagement DataManagement
        {
            get
            {
                return VPBindingManager.Instance.DataManagement;
            }
        }

        #endregion Properties

        #region Singleton

        /// <summary>
        /// Shared instance whose LastError is seen by every caller that uses it.
        /// </summary>
        public static VPDataObjectXmlReader Instance = new VPDataObjectXmlReader();

        #endregion Singleton

        #region Methods

        public IVPItemDataObject CreateDataObjectFromXml(XElement xmlObjectTree)
        {
            try
            {
                return this.ExtractStream(xmlObjectTree);
            }
            catch (Exception exception)
            {
                LastError = new VPSystemException(this, "::Copy", VPSystemLanguageManager.Instance.GetText(5000104, "@Shit happens..")) { MessageDetail = exception.Message };
            }

            return null;
        }

        private IVPItemDataObject ExtractStream(XNode stream)
        {
            // Declared outside the try block so that the finally block can disconnect using it.
            Guid? tempAccessorKey = null;

            try
            {
                tempAccessorKey = EstablishConnectorToXmlStorage();
                if (tempAccessorKey == null)
                {
                    return null;
                }

                // Both the XML data context and the accessor must exist for the new key; if either
                // is missing the method returns null, and finally still disconnects.
                var container = DataManagement[tempAccessorKey.Value][VPAccessorDataContext.EVPBindingType.XmlStorage] as IVPXmlDataContext;
                var tempAccessor = DataManagement.GetAccessor(tempAccessorKey.Value, VPAccessorDataContext.EVPBindingType.XmlStorage);

                if (container == null || tempAccessor == null)
                {
                    return null;
                }

                // The incoming node is appended to the temporary storage, and the root is read
                // back through the context's parser.
                container.Storage.Add(stream);

                // Extract
                var tempRoot = container.Parser.Root(container.Storage);
                // A missing or unmatched class value leaves the accessor's context unchanged.
                switch (container.Parser.GetXmlElementObjectDataAttribut(tempRoot, "class"))
                {
                    case "item":
                        tempAccessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.Item;
                        break;
                    case "device":
                        tempAccessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.Modul;
                        break;
                    case "component":
                        tempAccessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.Component;
                        break;
                    case "element":
                        tempAccessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.Element;
                        break;
                }

                if (tempRoot == null)
                {
                    return null;
                }

                var dataObject = VPItemDataObjectFactory.Instance.CreateDataObject(tempAccessor, tempRoot);
                // The object is returned only when the factory, Init(-1) and ReadSubElements all
                // succeed; otherwise null is returned after the connection is closed.
                if (dataObject != null && dataObject.Init(-1) && ReadSubElements(dataObject))
                {
                    // The root gets the same status that ReadSubElements gives to every
                    // descendant.
                    dataObject.Status = EVPItemStatus.Serialize;
                    return dataObject;
                }
            }
            finally
            {
                // The Exists check means DisConnect is called only for a key that the manager
                // still holds.
                if (tempAccessorKey.HasValue && DataManagement.Exists(tempAccessorKey.Value))
                {
                    DataManagement.DisConnect(tempAccessorKey.Value);
                }
            }

            return null;
        }

        private Guid? EstablishConnectorToXmlStorage()
        {
            // Keeps its initial value when the configuration cannot be extracted, in which case
            // the Exists check at the end decides the result.
            var connecterKey = new Guid();

            var tempNode = VPBindingManager.Instance.ConfigurationManager.CreateConfigurationNode();
            // The connection template comes from an embedded resource string.
            var tempDoc = XDocument.Parse(Resources.XmlConnection);

            if (tempNode.ExtractNode(tempDoc))
            {
                // Clears the source attribute on every binding node named xmlStorage that has one,
                // before connecting with the template.
                foreach (var node in tempNode.GetNodesByName("binding")
                    .Where(nd => nd.GetAttributByName("name") == "xmlStorage")
                    .Where(node => node.Attributes.ContainsKey("source")))
                {
                    node.Attributes["source"] = string.Empty;
                }

                connecterKey = DataManagement.Connect(tempNode, false);
            }

            // Returns the key only if the data management layer actually registered it.
            return DataManagement.Exists(connecterKey) ? connecterKey : (Guid?)null;
        }

        private static bool ReadSubElements(IVPItemDataObject data)
        {
            var result = true;

            if (data == null)
            {
                return false;
            }

            // Every child is marked Serialize. Children that are not elements are recursed into,
            // and the &= keeps processing after a failure; an empty child list gives true.
            foreach (var subObject in data.SubObjects)
            {
                subObject.Status = EVPItemStatus.Serialize;

                if (subObject.Accessor.Context != VPAccessorDataContext.EVPDataSourceBaseContext.Element)
                {
                    result &= ReadSubElements(subObject);
                }
                else
                {
                    // Element-context objects are treated as leaves: they are initialized but not
                    // descended into.
                    result &= subObject.Init(-1);
                }
            }

            return result;
        }

        #endregion Methods
    }
}
