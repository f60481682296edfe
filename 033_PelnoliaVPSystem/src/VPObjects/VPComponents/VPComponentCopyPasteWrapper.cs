/*
 * Packs the item data of one or more copied components into a wrapper, together with the catalog
 * filter id and the fieldbus type of the first component's owning device, and turns it to XML and
 * back. The public constructors read that context from the components. Serialize writes a
 * copyPasteWrapper root whose child nodes come from a caller-supplied item serializer. Deserialize
 * reads the attributes back and builds a wrapper through the private constructor, with each child
 * element handed to a caller-supplied deserializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    public class VPComponentCopyPasteWrapper
    {
        public IEnumerable<IVPItemDataObject> ItemDatas { get; private set; }

        public Guid CatalogFilterId { get; private set; }

        public string FieldbusType { get; private set; }

        /// <summary>
        /// Erzeugt einen Wrapper, der die Daten einer Komponente enthaelt.
        /// </summary>
        /// <param name="component"></param>
        public VPComponentCopyPasteWrapper(IVPItem component)
        {
            ItemDatas = new List<IVPItemDataObject> {component.ItemData};
            // The owner must be an IVPDevice, or the cast throws. With an empty ComponentFilter
            // the id is Guid.Empty.
            CatalogFilterId = ((IVPDevice) component.ItemOwner).ComponentFilter.FirstOrDefault();
            FieldbusType = RetrieveFieldbusType((IVPDevice) component.ItemOwner);
        }

        /// <summary>
        /// Erzeugt einen Wrapper, der die Daten von mehreren Komponenten enthaelt.
        /// Die uebergeben Listen sollten alle vom gleichen Typ sein.
        /// Weicht der Typ ab, so kann dies zu Fehlern beim Pasten fuehren.
        /// </summary>
        /// <param name="components"></param>
        public VPComponentCopyPasteWrapper(IEnumerable<IVPItem> components)
        {
            // Select is deferred, so the item data is read from the components each time ItemDatas
            // is enumerated, not when the wrapper is built.
            ItemDatas = components.Select(comp => comp.ItemData);

            // Wir gehen mal davon aus, dass die Liste der Komponenten nur Komponenten des gleichen Typs enthaelt.
            // Einzelunterschiede in den Listen sind also nicht moeglich!!!
            var component = components.FirstOrDefault();
            // With an empty list, CatalogFilterId stays Guid.Empty and FieldbusType stays null.
            if (component != null)
            {
                CatalogFilterId = ((IVPDevice)component.ItemOwner).ComponentFilter.FirstOrDefault();
                FieldbusType = RetrieveFieldbusType((IVPDevice)component.ItemOwner);
            }
        }

        private VPComponentCopyPasteWrapper(Guid catalogFilterId, string fieldbusType, IEnumerable<IVPItemDataObject> itemDatas)
        {
            CatalogFilterId = catalogFilterId;
            FieldbusType = fieldbusType;
            ItemDatas = itemDatas;
        }

        /// <summary>
        /// Non-decentral devices give an empty string. For others, First throws if the device has
        /// no fieldbus slave or the first slave has no elements.
        /// </summary>
        public static string RetrieveFieldbusType(IVPDevice device)
        {
            if (!device.IsDezentralComponent) return string.Empty;

            var fieldbusConfiguration = device.FieldbusSlaves.First().SlaveElements.First().FieldbusConfiguration;
            // The result is the full type name of the configuration object, so the paste side can
            // compare by type.
            return fieldbusConfiguration.GetType().ToString();
        }

        public XContainer Serialize(Func<IVPItemDataObject, XNode> itemDataSerializer)
        {
            var xDoc = new XDocument();
            var copyPasteWrapper = new XElement("copyPasteWrapper", new XAttribute("catalogFilterId", CatalogFilterId));

            // The attribute is left out when the value is null or empty. Deserialize turns an
            // absent attribute back into an empty string.
            if(!string.IsNullOrEmpty(FieldbusType)) copyPasteWrapper.SetAttributeValue("fieldbusType", FieldbusType);

            foreach (var itemData in ItemDatas)
            {
                var node = itemDataSerializer(itemData);
                copyPasteWrapper.Add(node);
            }

            xDoc.Add(copyPasteWrapper);

            return xDoc;
        }

        /// <summary>
        /// Returns null when the catalogFilterId attribute is missing. A value that is not a valid
        /// Guid makes new Guid throw.
        /// </summary>
        public static VPComponentCopyPasteWrapper Deserialize(XElement rootElement, Func<XNode, IVPItemDataObject> itemDataDeserializer)
        {
            var attributeCatalogFilterId = rootElement.Attribute("catalogFilterId");
            if (attributeCatalogFilterId != null)
            {
                var catalogFilterId = attributeCatalogFilterId.Value;

                string fieldbusType = rootElement.Attribute("fieldbusType") == null ? string.Empty : rootElement.Attribute("fieldbusType").Value;
                // Every child element of the root becomes one item data, lazily through Select, so
                // the deserializer only runs when ItemDatas is enumerated.
                return new VPComponentCopyPasteWrapper(new Guid(catalogFilterId),
                    fieldbusType, rootElement.Elements().Select(itemDataDeserializer));
            }

            return null;
        }
    }
}
