/*
 * Describes the AT view datatype. The base is built with the tag "AT" and a null second argument,
 * and the type reports zero values and zero bytes while still counting as an S7 variable type.
 * Clone returns a fresh instance, and ToString yields the tag.
 */
using System;

using Pelnolia.S7System.S7Datatype.Base;



namespace Pelnolia.S7System.S7Datatype.Special
{
	internal class S7View : Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition
    {
        #region CONSTRUCTORS

        public S7View()
            :base("AT", null)
        {
        }

        #endregion // CONSTRUCTORS
        #region TYPE-DATA

        public override bool IsS7VariableType => true;
		/// <summary>
		/// Both this count and the size below are zero, so anything summing CountValues or
		/// SizeInByte gets nothing from this type.
		/// </summary>
		public override int CountValues => 0;
		public override int SizeInByte => 0;

		#endregion // TYPE-DATA
        #region STRING-PROPERTIES

        public override string DatatypeDescription
        {
            get
            {
                return Langloader.GetText(20000175);
            }
        }
        public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.VIEW;
        public override EVPDatatypeContextMask ContextFlag
        {
            get
            {
                return EVPDatatypeContextMask.View;
            }
        }

        #endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7View();
        }
        /// <summary>
        /// Returns Tag, which the constructor fixes to "AT", rather than a literal as the block
        /// pointers do.
        /// </summary>
        public override string ToString()
        {
            return Tag;
        }

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
}
