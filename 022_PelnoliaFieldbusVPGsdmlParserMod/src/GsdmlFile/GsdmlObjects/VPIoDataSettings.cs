/*
 * Wraps an Input or Output element. Parse reads its Consistency attribute and wraps each direct
 * DataItem child, in document order, as a VPIoDataItem.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPIoDataSettings : VPGsdmlObject
    {
        public string Consistency { get; set; }
        public List<VPIoDataItem> DataItems { get; set; }

        public VPIoDataSettings(VPGsdmlFile owner) : base(owner)
        {
        }

        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }

            if (RootObject == null)
            {
                return false;
            }

            Consistency = GetAttribute(RootObject, "Consistency");

            // DataItems is created only once RootObject is present. It stays null for an absent
            // element and is an empty list for an element with no items; VPIoData relies on that
            // difference.
            DataItems = new List<VPIoDataItem>();
            foreach (XElement node in RootObject.Nodes().OfType<XElement>().Where(node => node.Name.LocalName == "DataItem"))
            {
                VPIoDataItem ioDataItem = new VPIoDataItem(OwnerGsdmlFile);
                ioDataItem.RootObject = node;
                ioDataItem.Parse();

                DataItems.Add(ioDataItem);
            }

            return true;
        }
    }
}
