/*
 * Adapts one parameter data entry from the GSD file to the external parameter definition
 * interface, pairing it with the byte offset at which the module's reference places it.
 */
using System;
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPGsdParser.Model.Entries;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile
{
    public class VPGsdParameter : IVPExternalParameterDefinition
    {
        /// <summary>
        /// Name is copied once from the entry when one is given. The other entry-backed getters
        /// read Entry on every call and so need a non-null Entry.
        /// </summary>
        public VPGsdParameter(VPGsdParamDataEntry entry, uint byteOffset)
        {
            Entry = entry;
            ByteOffset = byteOffset;
            if (entry != null)
                Name = Entry.Name;
        }

        #region Properties

        public string ParentTextId { get; set; }

        public uint ByteOffset { get; }

        public string ParentName { get; }

        public string Name { get; set; }

        public VPGsdParamDataEntry Entry { get; set; }

        public int Identifier
        {
            get { return Entry.ReferenceNumber; }
        }

        public int TextReferenceNumber
        {
            get { return Entry.TextReferenceNumber; }
        }

        public IVPExternalParameterValueItem ValueItem { get; private set; }

        /// <summary>
        /// No list of allowed ranges is offered, and every parameter reports itself as changeable.
        /// Limits come only from MinValue and MaxValue.
        /// </summary>
        public IEnumerable<Tuple<double, double>> AllowedValuesList
        {
            get { return null; }
        }

        public bool Visible
        {
            get { return Entry.Visible; }
        }

        public bool IsChangeable
        {
            get { return true; }
        }

        public string DataType
        {
            get { return Entry.DataTypeName; }
        }

        public byte BitPosition
        {
            get { return Entry.BitPosition; }
        }

        public byte EndBit
        {
            get { return Entry.EndBit; }
        }

        public string DefaultValue
        {
            get { return Entry.DefaultValue; }
        }

        public double MinValue
        {
            get { return Entry.MinValue; }
        }

        public double MaxValue
        {
            get { return Entry.MaxValue; }
        }

        #endregion
    }
}
