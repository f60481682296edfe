/*
 * A structure datatype that reports itself as a fixed UDT. It keeps the S7Struct behaviour and
 * changes only its description, caption, view style, context flags, cloning and text form.
 */
using System;
using Pelnolia.S7System.S7Datatype.Base;
namespace Pelnolia.S7System.S7Datatype.Composed {
    internal class S7UDT : S7Struct {
        internal S7UDT(string tag, string shorttag) : base(tag, shorttag) { }

        public override string DatatypeDescription {
            get {
                return Langloader.GetText(20000146);
            }
        }
        public override bool IsFixed { get { return true; } }
        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type { get { return S7DataTypeBaseDefinition.EVPS7DataTypes.UDT; } }
        public override string ViewStyleRessource { get { return "instanceDatatypeStyle"; } }
        public override string UICaption {
            get {
                return "UDT";
            }
        }
        /// <summary>
        /// The two flags are combined with a bitwise OR, so this type matches a check for either
        /// flag.
        /// </summary>
        public override S7DataTypeBaseDefinition.EVPDatatypeContextMask ContextFlag { 
            get { 
                return S7DataTypeBaseDefinition.EVPDatatypeContextMask.Structure |
                    S7DataTypeBaseDefinition.EVPDatatypeContextMask.UdtRef; 
            } 
        }
        
        /// <summary>
        /// Only the tags, CountValues and SizeInByte are set explicitly on the copy. Everything
        /// else comes from the constructor.
        /// </summary>
        public override S7DataTypeBaseDefinition Clone() {
            return new S7UDT(Tag, ShortTag) { CountValues = CountValues, SizeInByte = SizeInByte };
        }

        /// <summary>
        /// The format argument is literal text, so every instance returns "UDT&lt;n&gt;".
        /// </summary>
        public override String ToString() {
            return String.Format("UDT{0}", "<n>");
        }
    }
}
