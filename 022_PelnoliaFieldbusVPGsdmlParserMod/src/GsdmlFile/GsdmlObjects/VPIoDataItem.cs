/*
 * Wraps one DataItem of an IO block. Parse reads the data type, declared length, UseAsBits flag
 * and text id, and collects the BitDataItem children. Setting DataType also resolves an S7 type
 * definition through S7DataTypeBaseDefinition.ParseParameterDataType. Length and SignedFlag are
 * computed from that definition whenever it is found.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPIoDataItem : VPGsdmlObject
    {
        private ushort _length;
        private string _dataType;

        /// <summary>
        /// Kept in step with DataType by its setter; null when ParseParameterDataType does not
        /// return a definition for the type text.
        /// </summary>
        private S7DataTypeBaseDefinition _s7DataType;

        public string DataType
        {
            get { return _dataType; }
            set
            {
                _dataType = value;
                _s7DataType = S7DataTypeBaseDefinition.ParseParameterDataType(DataType);
            }
        }

        /// <summary>
        /// String types return the stored length, so OctetString with Length="8" gives 8. For other
        /// types, a resolved S7 type overrides the attribute with its SizeInByte, and an unresolved
        /// type falls back to the stored value.
        /// </summary>
        public ushort Length
        {
            get
            {
                if (DataType == "OctetString" || DataType == "VisibleString")
                {
                    return _length;
                }

                if (_s7DataType == null && _length == 0)
                {
                    return _length;
                }

                if (_s7DataType != null)
                {
                    return (ushort)_s7DataType.SizeInByte;
                }

                return _length;
            }
            set
            {
                _length = value;
            }
        }

        /// <summary>
        /// True when the resolved type's minimum is below zero; false when no type was resolved.
        /// </summary>
        public bool SignedFlag
        {
            get
            {
                if (_s7DataType != null)
                {
                    return _s7DataType.MinValue < 0;
                }

                return false;
            }
        }

        public string TextId { get; set; }

        public bool UseAsBits { get; set; }

        public string Name
        {
            get
            {
                return OwnerGsdmlFile.GetText(TextId);
            }
        }

        internal List<VPIoBitDataItem> BitDataItems { get; set; }

        public VPIoDataItem(VPGsdmlFile owner) : base(owner)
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

            DataType = GetAttribute(RootObject, "DataType");
            Length = GetAttributeAsUint16(RootObject, "Length");
            UseAsBits = GetAttributeAsBool(RootObject, "UseAsBits");
            TextId = GetAttribute(RootObject, "TextId");

            BitDataItems = new List<VPIoBitDataItem>();

            // Only direct children named BitDataItem are read, in document order. Each one is
            // added whether or not its Parse succeeded.
            foreach (XElement node in RootObject.Nodes().OfType<XElement>().Where(node => node.Name.LocalName == "BitDataItem"))
            {
                VPIoBitDataItem bitDataItem = new VPIoBitDataItem(OwnerGsdmlFile) { RootObject = node };
                bitDataItem.Parse();

                BitDataItems.Add(bitDataItem);
            }

            return true;
        }
    }
}
