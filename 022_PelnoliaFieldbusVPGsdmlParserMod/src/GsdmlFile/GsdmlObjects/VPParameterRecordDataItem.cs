using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// One parameter record. It parses Const and Ref children and builds the default byte image of
    /// the record from the Const items.
    /// </summary>
    public class VPParameterRecordDataItem : VPGsdmlObject
    {
        /// <summary>
        /// Index for record set.
        /// </summary>
        public UInt16 Index { get; set; }
        /// <summary>
        /// Length of the parameter block in byte.
        /// </summary>
        public uint Length { get; set; }
        /// <summary>
        /// Read from the attribute; it is 0 when the attribute is absent, provided the helper
        /// returns 0 for that case.
        /// </summary>
        public UInt16 TransferSequence { get; set; }

        /// <summary>
        /// Reference to the text in file segment.
        /// </summary>
        public string NameTextId { get; set; }
        /// <summary>
        /// Name refrenced by <c ref="NameTextId"/>
        /// </summary>
        public string Name => OwnerGsdmlFile.GetText(NameTextId);

        /// <summary>
        /// Children parameter items of type <see cref="VPParameterDataItemConst"/> or <see cref="VPParameterDataItemRef"/>.
        /// </summary>
        public List<VPParameterDataItem> ParameterDataItems { get; set; }

        /// <summary>
        /// Length bytes long. Bytes not covered by a Const item stay 0.
        /// </summary>
        public byte[] DefaultParameterStream { get; set; }

        /// <summary>
        /// Parameter definitions of this record of type <see cref="IVPExternalParameterDefinition"/>.
        /// </summary>
        public Collection<IVPExternalParameterDefinition> Parameters { get; set; }

        /// <summary>
        /// Ctor of <see cref="VPParameterRecordDataItem"/> under node <paramref name="owner"/>
        /// </summary>
        /// <param name="owner">owner node of type <see cref="VPGsdmlFile"/></param>
        public VPParameterRecordDataItem(VPGsdmlFile owner) : base(owner)
        {
        }

        /// <summary>
        /// <see cref="VPGsdmlObject.Parse"/>
        /// </summary>
        /// <returns></returns>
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

            // Get Index, Length, etc. here
            Index = GetAttributeAsUint16(RootObject, "Index");
            Length = GetAttributeAsUint32(RootObject, "Length");
            TransferSequence = GetAttributeAsUint16(RootObject, "TransferSequence");
            var xNode = SelectElement(RootObject, "Name");
            NameTextId = GetAttribute(xNode, "TextId");
            // Ref items are numbered 1, 2, 3 … in document order; Const items don't count. The
            // numbering restarts with every Parse call.
            int refItemIdentifier = 0;
            ParameterDataItems = new List<VPParameterDataItem>();
            // The result of each child's Parse is ignored, so a failed child is still added to the
            // list.
            foreach (XElement xRecord in RootObject.Nodes().OfType<XElement>())
            {
                if (xRecord.Name.LocalName == "Const")
                {
                    VPParameterDataItemConst constItem = new VPParameterDataItemConst(OwnerGsdmlFile);
                    constItem.RootObject = xRecord;
                    constItem.Parse();
                    ParameterDataItems.Add(constItem);
                }
                if (xRecord.Name.LocalName == "Ref")
                {
                    VPParameterDataItemRef refItem = new VPParameterDataItemRef(OwnerGsdmlFile);
                    refItem.RootObject = xRecord;
                    refItem.Identifier = ++refItemIdentifier;
                    refItem.Parse();
                    ParameterDataItems.Add(refItem);
                }
            }

            // Only the Ref items implement IVPExternalParameterDefinition, so only they end up
            // here.
            Parameters = new Collection<IVPExternalParameterDefinition>(ParameterDataItems.OfType<IVPExternalParameterDefinition>().ToList());

            // Const bytes are written at ByteOffset + i. If a Const item reaches past Length, an
            // IndexOutOfRangeException is thrown. Overlapping Const items overwrite each other,
            // and the later item wins.
            DefaultParameterStream = new byte[Length];
            foreach (VPParameterDataItem item in ParameterDataItems)
            {
                if (item is VPParameterDataItemConst)
                {
                    VPParameterDataItemConst item_const = (VPParameterDataItemConst)item;
                    uint basePos = item_const.ByteOffset;
                    for (int i = 0; i < item_const.DataByteStream.Length; i++)
                    {
                        DefaultParameterStream[basePos + i] = item_const.DataByteStream[i];
                    }
                }
            }
            return true;

        }
    }
}
