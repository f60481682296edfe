/*
 * Turns one Ref element of a parameter record into a bit-addressed parameter definition with
 * offset, bit position and length, data type, default, visibility, changeability and a numeric
 * range. The caller assigns RootObject and then calls Parse, which needs the base parse to succeed
 * first. The parent record parser sets Identifier to 1, 2, 3 and so on, in the order the Ref
 * elements appear. The range comes from the first source that applies: the AllowedValues text,
 * else the numeric contents of the referenced value item's assignments, else a fixed range picked
 * by data type. Name, ParentName and ValueItem are looked up through the owning file on every read
 * and are not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Referenc to <c>ExtConstValue</c> element under <c>ApplicationProcess</c> node from NetX xml.
    /// </summary>
    public class VPParameterDataItemRef : VPParameterDataItem, IVPExternalParameterDefinition
    {
        /// <summary>
        /// Value item target for parameter assignments.
        /// </summary>
        public string ValueItemTarget { get; set; }
        /// <summary>
        /// Reference to specified <see cref="ValueItemTarget"/>.
        /// </summary>
        public IVPExternalParameterValueItem ValueItem => OwnerGsdmlFile.GetValueItem(ValueItemTarget);
        /// <summary>
        /// Identifier of the gsdml text segment for this parameter.
        /// </summary>
        public string TextId { get; set; }
        /// <summary>
        /// Id of the text of parent
        /// </summary>
        public string ParentTextId { get; set; }
        /// <summary>
        /// Name of parameters parent
        /// </summary>
        public string ParentName => OwnerGsdmlFile.GetText(ParentTextId);

        /// <summary>
        /// Bit length of parameter
        /// </summary>
        public ushort BitLength { get; set; }

        /// <summary>
        /// Set only when Parse finds a non-empty AllowedValues attribute. Otherwise it stays null,
        /// and AllowedValuesList then returns null instead of an empty sequence.
        /// </summary>
        VPGsdmlSignedOrFloatValueList _allowedValuesList;

        public IEnumerable<Tuple<double, double>> AllowedValuesList
        {
            get
            {
                return _allowedValuesList?.Ranges.AsEnumerable();
            }
        }
        /// <summary>
        /// Parameter identifier for request and response messages on field bus. (RecordDataRead and RecordDataWrite)
        /// </summary>
        public int Identifier { get; set; }
        public string DataType { get; set; }
        public byte BitPosition { get; private set; }

        /// <summary>
        /// Last bit the parameter occupies, counted from BitPosition: a parameter at bit 3 with
        /// length 4 covers bits 3 to 6, so EndBit is 6.
        /// </summary>
        public byte EndBit => (byte)(BitPosition + BitLength - 1);

        public string DefaultValue { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        public int TextReferenceNumber { get; private set; }

        public string Name => OwnerGsdmlFile.GetText(TextId);

        public string AllowedValues { get; set; }

        public bool Visible { get; set; }

        public bool IsChangeable { get; private set; }

        /// <summary>
        /// Ctor of <see cref="VPParameterDataItemRef"/> under node <paramref name="owner"/>
        /// </summary>
        /// <param name="owner">owner node of type <see cref="VPGsdmlFile"/></param>
        public VPParameterDataItemRef(VPGsdmlFile owner) : base(owner)
        {
        }

        /// <summary>
        /// <see cref="VPGsdmlObject.Parse"/>
        /// </summary>
        /// <returns></returns>
        public override bool Parse()
        {
            // The base parse must succeed before any attribute is read; a false result leaves the
            // attribute-based properties at their defaults.
            if (!base.Parse())
            {
                return false;
            }
            if (RootObject == null)
            {
                return false;
            }

            ValueItemTarget = GetAttribute(RootObject, "ValueItemTarget");
            ByteOffset = GetAttributeAsUint32(RootObject, "ByteOffset");
            // A missing BitOffset defaults to 0. The value is cut to a byte, so offsets
            // above 255 wrap.
            BitPosition = string.IsNullOrEmpty(GetAttribute(RootObject, "BitOffset")) ? (byte)0 : (byte)GetAttributeAsUint16(RootObject, "BitOffset");
            // A missing or empty BitLength means a single bit. As with BitOffset, the value is cut
            // to a byte before it is stored in the 16-bit property, so lengths above 255 wrap.
            BitLength = string.IsNullOrEmpty(GetAttribute(RootObject, "BitLength")) ? (byte)1 : (byte)GetAttributeAsUint16(RootObject, "BitLength");
            DataType = GetAttribute(RootObject, "DataType");
            TextId = GetAttribute(RootObject, "TextId");
            // Takes the TextId of the first sibling element named Name under the parent. It is
            // null when there is no parent, no such element or no TextId attribute, and ParentName
            // then passes that null ID to the text lookup.
            ParentTextId = RootObject.Parent?.Elements().FirstOrDefault(elem => elem.Name.LocalName == "Name")?.Attributes("TextId")?.FirstOrDefault()?.Value;
            Length = GetAttributeAsUint16(RootObject, "Length");
            DefaultValue = GetAttribute(RootObject, "DefaultValue");
            AllowedValues = GetAttribute(RootObject, "AllowedValues");
            // A missing or empty Changeable or Visible attribute means true; only a value that is
            // present is converted to a bool.
            IsChangeable = string.IsNullOrEmpty(GetAttribute(RootObject, "Changeable")) || GetAttributeAsBool(RootObject, "Changeable");
            Visible = string.IsNullOrEmpty(GetAttribute(RootObject, "Visible")) || GetAttributeAsBool(RootObject, "Visible");
            // An explicit AllowedValues list takes priority: its overall minimum and maximum
            // become MinValue and MaxValue, and neither the value item nor the data type is
            // consulted.
            if (!string.IsNullOrEmpty(AllowedValues))
            {
                _allowedValuesList = new VPGsdmlSignedOrFloatValueList(AllowedValues);
                MinValue = _allowedValuesList.Minimum;
                MaxValue = _allowedValuesList.Maximum;
            }
            else
                if (ValueItem?.Assignments?.Any() == true)
            {
                //If valueItem is available, calculate min max from value item.
                var minValue = Double.MinValue;
                var maxValue = Double.MaxValue;
                // The locals are filled the other way round from their names: maxValue shrinks
                // toward the smallest content and minValue grows toward the largest. For contents
                // 3, 7 and 5, maxValue ends at 3 and minValue at 7, and the two final assignments
                // swap them back, so MinValue is 3 and MaxValue is 7.
                foreach (var assignment in ValueItem.Assignments)
                {
                    // Contents that do not parse as a number under the current culture are skipped
                    // and affect neither bound.
                    if (Double.TryParse(assignment.RawContent, out var tmpDouble))
                    {
                        if (tmpDouble < maxValue)
                        {
                            maxValue = tmpDouble;
                        }
                        if (tmpDouble > minValue)
                        {
                            minValue = tmpDouble;
                        }
                    }
                }

                // With exactly one assignment, both bounds are set to what the smallest-tracking
                // local holds, so a single numeric content gives an equal minimum and maximum.
                if (ValueItem.Assignments.Count == 1)
                {
                    minValue = maxValue;
                }

                MaxValue = minValue;
                MinValue = maxValue;
            }
            else
            {
                // Reached only when there is neither an AllowedValues list nor any value-item
                // assignment; the range then depends on the DataType tag alone.
                var tmp = GetRangeFromDatatype(DataType);
                if(tmp != null)
                {
                    MinValue = tmp.Item1;
                    MaxValue = tmp.Item2;
                }
                
            }
            

            return true;
        }

        /// <summary>
        /// Gets the Range from dataType.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        private Tuple<double, double> GetRangeFromDatatype(string dataType)
        {
            // Several data types are mapped to the 16-bit integer range. The 32-bit, 64-bit and
            // unsigned integer types get their own full ranges.
            if (S7DataTypeBaseDefinition.DT_GSD_BIT.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(S7DataTypeBaseDefinition.DT_INTEGER16.MinValue, S7DataTypeBaseDefinition.DT_INTEGER16.MaxValue);
            }
            if (S7DataTypeBaseDefinition.DT_GSD_BITAREA.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(S7DataTypeBaseDefinition.DT_INTEGER16.MinValue, S7DataTypeBaseDefinition.DT_INTEGER16.MaxValue);
            }
            if (S7DataTypeBaseDefinition.DT_INT8.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(S7DataTypeBaseDefinition.DT_INTEGER16.MinValue, S7DataTypeBaseDefinition.DT_INTEGER16.MaxValue);
            }
            if (S7DataTypeBaseDefinition.DT_INTEGER16.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(S7DataTypeBaseDefinition.DT_INTEGER16.MinValue, S7DataTypeBaseDefinition.DT_INTEGER16.MaxValue);
            }
            if (S7DataTypeBaseDefinition.DT_INTEGER32.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(Int32.MinValue, Int32.MaxValue);
            }
            // The 64-bit signed and unsigned types are matched against literal tag strings instead
            // of definition tags. Their extremes are converted to double, which rounds them;
            // Int64.MaxValue, for example, becomes 2^63.
            if ("Integer64".Equals(dataType))
            {
                return new Tuple<double, double>(Int64.MinValue, Int64.MaxValue);
            }

            if (S7DataTypeBaseDefinition.DT_GSD_UNSIGNED8.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(Byte.MinValue, Byte.MaxValue);
            }
            if (S7DataTypeBaseDefinition.DT_Unsigned16.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(UInt16.MinValue, UInt16.MaxValue);
            }
            if (S7DataTypeBaseDefinition.DT_Unsigned32.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(UInt32.MinValue, UInt32.MaxValue);
            }
            if ("Unsigned64".Equals(dataType))
            {
                return new Tuple<double, double>(UInt64.MinValue, UInt64.MaxValue);
            }

            if (S7DataTypeBaseDefinition.DT_FLOAT32.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(S7DataTypeBaseDefinition.DT_INTEGER16.MinValue, S7DataTypeBaseDefinition.DT_INTEGER16.MaxValue);
            }
            if (S7DataTypeBaseDefinition.DT_FLOAT64.Tag.Equals(dataType))
            {
                return new Tuple<double, double>(S7DataTypeBaseDefinition.DT_INTEGER16.MinValue, S7DataTypeBaseDefinition.DT_INTEGER16.MaxValue);
            }

            // Any tag not listed above, including an empty or null data type, gives the range 0 to
            // 0, so MinValue and MaxValue both become 0.
            return new Tuple<double, double>(0,0);
        }

    }
}
