using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A structured data type of an object dictionary: its sub items by order.
    /// </summary>
    public class EcInfoOdDataTypeComplex : EcInfoOdDataType
    {
        /// <summary>
        /// Sub items keyed by their position in the type.
        /// </summary>
        public class SubItemMap : SortedDictionary<uint, EcInfoOdDataTypeSubItem>
        {
            public void ForEach(Action<KeyValuePair<uint, EcInfoOdDataTypeSubItem>> action)
            {
                // Visits sub items in ascending position order.
                foreach (var item in this)
                    action(item);
            }
        }

        public EcInfoOdDataTypeComplex(EcInfoOd od) : base(od)
        {
            SubItems = new SubItemMap();
        }

        public SubItemMap SubItems { get; private set; }

        internal static EcInfoOdDataTypeComplex Read(EcInfoOd od, XPathNavigator node)
        {
            var type = new EcInfoOdDataTypeComplex(od);
            var it = node.Select("SubItem");
            // Keys are positions in document order starting at 0, not SubIdx values. Sub items
            // that share or lack a SubIdx are therefore all kept, and Add never meets a duplicate
            // key.
            uint position = 0;
            while (it.MoveNext())
                type.SubItems.Add(position++, EcInfoOdDataTypeSubItem.DeserializeXml(type, it.Current));
            return type;
        }

        protected override void WriteContent(XmlWriter writer)
        {
            base.WriteContent(writer);
            // Sub items are written back in the order they were read.
            foreach (var item in SubItems.Values)
                item.SerializeToXml(writer);
        }
    }
}
