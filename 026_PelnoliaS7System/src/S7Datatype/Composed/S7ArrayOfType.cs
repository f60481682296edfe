/*
 * Describes the S7 ARRAY OF type declaration as an array-context datatype entry whose values are
 * typed as Array and whose caption is its short tag. Value handling is limited to two methods.
 * TryParse turns a comma-separated list into a compact string. Clone keeps the element count and
 * byte size assigned to the instance.
 */
using System;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.S7System.S7Datatype.Composed
{
    internal class S7ArrayOfType : S7Array
    {
        internal S7ArrayOfType(string tag, string shorttag) : base(tag) { ShortTag = shorttag; }

        public override Type ValueType { get { return typeof(Array); } }

        public override string DatatypeDescription { get { return Langloader.GetText(20000142); } }

        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type { get { return S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE; } }

        public override string ViewStyleRessource { get { return "arrayoftypeDatatypeStyle"; } }

        public override bool IsStructure { get { return false; } }

        public override bool IsS7VariableType { get { return true; } }

        public override string UICaption { get { return ShortTag; } }

        public override S7DataTypeBaseDefinition.EVPDatatypeContextMask ContextFlag { get { return S7DataTypeBaseDefinition.EVPDatatypeContextMask.Array; } }

        /// <summary>
        /// Only a string target gets content. For any other TType the empty string is converted and
        /// cast, and when that cast fails the exception is logged and false is returned.
        /// </summary>
        public override bool TryParse<TType>(string valueAsString, out TType value)
        {
            value = default(TType);
            try
            {
                var strVal = string.Empty;
                if (typeof(TType) == typeof(string))
                {
                    if (!string.IsNullOrEmpty(valueAsString))
                    {
                        var values = valueAsString.Split(',');
                        foreach (var val in values)
                        {
                            var trimmedVal = val.Trim();
                            if (!string.IsNullOrEmpty(trimmedVal))
                            {
                                // The separator goes before every value except the first, so " 1,
                                // ,2 ,3" becomes "1,2,3", with blanks and empty entries dropped.
                                strVal += string.Format("{1}{0}", trimmedVal, string.IsNullOrEmpty(strVal) ? "" : ",");
                            }
                        }
                    }
                }
                value = (TType)Convert.ChangeType(strVal, TypeCode.String);
                return true;
            }
            catch (System.Exception ex)
            {
                VPLoggingFunctions.Error(this, ex.Message);
            }
            return false;
        }

        public override S7DataTypeBaseDefinition Clone()
        {
            // CountValues and SizeInByte are copied because they are assigned per instance rather
            // than fixed by the type.
            return new S7ArrayOfType(Tag,ShortTag) { CountValues = CountValues, SizeInByte = SizeInByte};
        }

        public override string ToString()
        {
            return "ARRAY [x..y] OF type>";
        }
    }
}
