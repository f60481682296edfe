/*
 * Defines eight block-pointer datatype variants (UDT, OB, DB, FB, FC, SDB, SFB, SFC), each
 * deriving from S7BlockPointer and differing only in the constants they report. Each class
 * forwards its tag to the base constructor and overrides four members: a description taken from
 * Langloader.GetText with a fixed id, its Type enum value, its ContextFlag mask value and a UI
 * caption. Clone rebuilds an instance of the same class from Tag. ToString returns the same
 * literal as UICaption rather than the tag.
 */
using System;

using Pelnolia.S7System.S7Datatype.Base;



namespace Pelnolia.S7System.S7Datatype.Special
{
    /// <summary>
    /// UDT variant; it adds no fields of its own, and every member either returns a constant or
    /// rebuilds from Tag.
    /// </summary>
    internal class S7BlockUDT : Pelnolia.S7System.S7Datatype.Base.S7BlockPointer
    {
        #region CONSTRUCTORS

        /// <summary>
        /// The tag is forwarded unchanged with no check here, so a null or empty tag reaches the
        /// base exactly as given.
        /// </summary>
        internal S7BlockUDT(string tag)
            : base (tag)
        {   
        }

        #endregion // CONSTRUCTORS
        #region STRING-PROPERTIES

		/// <summary>
		/// The description comes from Langloader.GetText with a fixed id rather than from a
		/// literal, so its wording depends on what the loader returns for that id.
		/// </summary>
		public override string DatatypeDescription
		{
			get
			{
				return Langloader.GetText(20000173);
			}
		}
		/// <summary>
		/// Pairs with ContextFlag below: BLOCK_UDT here and BlockPointerUDT there. Each other
		/// variant follows the same pairing by its own name, and changing only one of the two would
		/// make them disagree.
		/// </summary>
		public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.BLOCK_UDT;
		public override EVPDatatypeContextMask ContextFlag
		{
			get
			{
				return EVPDatatypeContextMask.BlockPointerUDT;
			}
		}
		public override string UICaption
		{
			get
			{
				return "BLOCK_UDT";
			}
		}

		#endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        /// <summary>
        /// The copy is built through the constructor, so it carries over only the Tag string.
        /// </summary>
        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7BlockUDT(Tag);
        }

		/// <summary>
		/// Returns the fixed type name, identical to UICaption, and ignores Tag, so two instances
		/// with different tags print the same text.
		/// </summary>
		public override string ToString()
		{
			return "BLOCK_UDT";
		}

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
    /// <summary>
    /// OB variant; it follows the same pattern as S7BlockUDT, with its own text id, enum value,
    /// mask and caption.
    /// </summary>
    internal class S7BlockOB : Pelnolia.S7System.S7Datatype.Base.S7BlockPointer
    {
        #region CONSTRUCTORS

        internal S7BlockOB(string tag)
            : base (tag)
        {   
        }

        #endregion // CONSTRUCTORS
        #region STRING-PROPERTIES

		public override string DatatypeDescription
		{
			get
			{
				return Langloader.GetText(20000163);
			}
		}
		public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.BLOCK_OB;
		public override EVPDatatypeContextMask ContextFlag
		{
			get
			{
				return EVPDatatypeContextMask.BlockPointerOB;
			}
		}
		public override string UICaption
		{
			get
			{
				return "BLOCK_OB";
			}
		}

		#endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        /// <summary>
        /// Constructs S7BlockOB specifically, so the copy keeps the OB Type, ContextFlag and
        /// caption.
        /// </summary>
        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7BlockOB(Tag);
        }

		public override string ToString()
		{
			return "BLOCK_OB";
		}

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
    /// <summary>
    /// DB variant; only the four reported constants differ from the other block pointers.
    /// </summary>
    internal class S7BlockDB : Pelnolia.S7System.S7Datatype.Base.S7BlockPointer
    {
        #region CONSTRUCTORS

        internal S7BlockDB(string tag)
            : base (tag)
        {   
        }

        #endregion // CONSTRUCTORS
        #region STRING-PROPERTIES

		public override string DatatypeDescription
		{
			get
			{
				return Langloader.GetText(20000160);
			}
		}
		public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.BLOCK_DB;
		public override EVPDatatypeContextMask ContextFlag
		{
			get
			{
				return EVPDatatypeContextMask.BlockPointerDB;
			}
		}
		public override string UICaption
		{
			get
			{
				return "BLOCK_DB";
			}
		}

		#endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        /// <summary>
        /// Rebuilt from Tag alone, like every variant in this file.
        /// </summary>
        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7BlockDB(Tag);
        }

		public override string ToString()
		{
			return "BLOCK_DB";
		}

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
    /// <summary>
    /// FB variant; it has the same structure as the others, with FB-specific constants.
    /// </summary>
    internal class S7BlockFB : Pelnolia.S7System.S7Datatype.Base.S7BlockPointer
    {
        #region CONSTRUCTORS

        internal S7BlockFB(string tag)
            : base (tag)
        {   
        }

        #endregion // CONSTRUCTORS
        #region STRING-PROPERTIES

		public override string DatatypeDescription
		{
			get
			{
				return Langloader.GetText(20000161);
			}
		}
		public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.BLOCK_FB;
		public override EVPDatatypeContextMask ContextFlag
		{
			get
			{
				return EVPDatatypeContextMask.BlockPointerFB;
			}
		}
		public override string UICaption
		{
			get
			{
				return "BLOCK_FB";
			}
		}

		#endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7BlockFB(Tag);
        }

		public override string ToString()
		{
			return "BLOCK_FB";
		}

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
    /// <summary>
    /// FC variant; it has the same structure, with FC-specific constants.
    /// </summary>
    internal class S7BlockFC : Pelnolia.S7System.S7Datatype.Base.S7BlockPointer
    {
        #region CONSTRUCTORS

        internal S7BlockFC(string tag)
            : base (tag)
        {   
        }

        #endregion // CONSTRUCTORS
        #region STRING-PROPERTIES

		public override string DatatypeDescription
		{
			get
			{
				return Langloader.GetText(20000162);
			}
		}
		public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.BLOCK_FC;
		public override EVPDatatypeContextMask ContextFlag
		{
			get
			{
				return EVPDatatypeContextMask.BlockPointerFC;
			}
		}
		public override string UICaption
		{
			get
			{
				return "BLOCK_FC";
			}
		}

		#endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7BlockFC(Tag);
        }

		public override string ToString()
		{
			return "BLOCK_FC";
		}

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
    /// <summary>
    /// SDB variant; it has the same structure, with SDB-specific constants.
    /// </summary>
    internal class S7BlockSDB : Pelnolia.S7System.S7Datatype.Base.S7BlockPointer
    {
        #region CONSTRUCTORS

        internal S7BlockSDB(string tag)
            : base (tag)
        {   
        }

        #endregion // CONSTRUCTORS
        #region STRING-PROPERTIES

		public override string DatatypeDescription
		{
			get
			{
				return Langloader.GetText(20000164);
			}
		}
		public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.BLOCK_SDB;
		public override EVPDatatypeContextMask ContextFlag
		{
			get
			{
				return EVPDatatypeContextMask.BlockPointerSDB;
			}
		}
		public override string UICaption
		{
			get
			{
				return "BLOCK_SDB";
			}
		}

		#endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7BlockSDB(Tag);
        }

		public override string ToString()
		{
			return "BLOCK_SDB";
		}

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
    /// <summary>
    /// SFB variant; it has the same structure, with SFB-specific constants.
    /// </summary>
    internal class S7BlockSFB : Pelnolia.S7System.S7Datatype.Base.S7BlockPointer
    {
        #region CONSTRUCTORS

        internal S7BlockSFB(string tag)
            : base (tag)
        {   
        }

        #endregion // CONSTRUCTORS
        #region STRING-PROPERTIES

		public override string DatatypeDescription
		{
			get
			{
				return Langloader.GetText(20000165);
			}
		}
		public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.BLOCK_SFB;
		public override EVPDatatypeContextMask ContextFlag
		{
			get
			{
				return EVPDatatypeContextMask.BlockPointerSFB;
			}
		}
		public override string UICaption
		{
			get
			{
				return "BLOCK_SFB";
			}
		}

		#endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7BlockSFB(Tag);
        }

		public override string ToString()
		{
			return "BLOCK_SFB";
		}

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
    /// <summary>
    /// SFC variant, and the last of the eight block pointers.
    /// </summary>
    internal class S7BlockSFC : Pelnolia.S7System.S7Datatype.Base.S7BlockPointer
    {
        #region CONSTRUCTORS

        internal S7BlockSFC(string tag)
            : base (tag)
        {   
        }

        #endregion // CONSTRUCTORS
        #region STRING-PROPERTIES

		public override string DatatypeDescription
		{
			get
			{
				return Langloader.GetText(20000166);
			}
		}
		public override S7DataTypeBaseDefinition.EVPS7DataTypes Type => EVPS7DataTypes.BLOCK_SFC;
		public override EVPDatatypeContextMask ContextFlag
		{
			get
			{
				return EVPDatatypeContextMask.BlockPointerSFC;
			}
		}
		public override string UICaption
		{
			get
			{
				return "BLOCK_SFC";
			}
		}

		#endregion // STRING-PROPERTIES
        #region S7DataTypeBaseDefinition OVERRIDES

        /// <summary>
        /// Clone has to construct this same class; returning another variant would change the
        /// copy's Type, mask and caption.
        /// </summary>
        public override Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition Clone()
        {
            return new S7BlockSFC(Tag);
        }

		/// <summary>
		/// Matches UICaption literally; any change to the caption text needs the same change here
		/// to keep the two consistent.
		/// </summary>
		public override string ToString()
		{
			return "BLOCK_SFC";
		}

        #endregion // S7DataTypeBaseDefinition OVERRIDES

    }
}
