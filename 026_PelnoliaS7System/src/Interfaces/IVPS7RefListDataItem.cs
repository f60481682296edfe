using System;
using Pelnolia.S7System.Contracts.Blocks;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
   /// <summary>
   /// Interface representing the data item for the reference list.
   /// </summary>
   /// <remarks>
   /// This class is used widely throughout the reference list algorithm. 
   /// Many of the fields a computed backwards within different methods.
   /// For know one should take the liverty to change anything within this data item
   /// without carefully evaluating all other effect this may have. 
   /// </remarks>
    public interface IVPS7RefListDataItem
    {
		/// <summary>
		/// Gets or sets the operand name on which we like to find references to
		/// (absolute adress, e.g. M6.0, MW10, DO2.1, etc.)
		/// </summary>
		/// <value>
		/// The operand.
		/// </value>
		/// <value>The operand.</value>
        string Operand { get; set; }

		/// <summary>
		/// Gets or sets the symbol of 
		/// </summary>
		/// <value>
		/// The symbol.
		/// </value>
		/// <value>The symbol.</value>
        string Symbol { get; set; }

		/// <summary>
		/// Gets or sets the blockname in which the operand was referenced
		/// </summary>
		/// <value>
		/// The blockname.
		/// </value>
		/// <value>The blockname.</value>
        string Blockname { get; set; }

		/// <summary>
		/// Gets or sets the networknumber inside the quoted block <seealso cref="IVPS7RefListDataItem.Blockname"/>
		/// in which the operand was referenced
		/// </summary>
		/// <value>
		/// The network number.
		/// </value>
		/// <value>The network number.</value>
        int NetworkNumber { get; set; }

        /// <summary>
        /// Gets or sets the code position with statement list network.
        /// </summary>
        /// <value>Position in code.</value>
        string CodePosition { get; set; }

        /// <summary>
        /// Gets or sets the code position details. <see cref="EVPGraphicalCodePosition"/>.
        /// </summary>
        /// <value>
        /// The code position details.
        /// </value>
        EVPGraphicalCodePosition CodePositionDetail { get; set; }

        /// <summary>
        /// Gets or sets the value access type <see cref="EVPAssignmentType"/>.
        /// </summary>
        /// <value>Type of access.</value>
        EVPAssignmentType ValueAccessType { get; set; }

		/// <summary>
		/// Gets or sets the content of the line quoted with the
		/// blockname <seealso cref="IVPS7RefListDataItem.Blockname"/> and
		/// network number <see cref="IVPS7RefListDataItem.NetworkNumber"/>
		/// </summary>
		/// <value>
		/// The content of the line.
		/// </value>
		/// <value>The content of the line.</value>
        string Linecontent { get; set; }

		/// <summary>
		/// Gets or sets the info on object (e.g. a structure component in a
		/// structrure in case the actual addresses contains a structure)
		/// </summary>
		/// <value>
		/// The additional info.
		/// </value>
		/// <value>The additional info.</value>
		string AddressOffset { get; set; }

		/// <summary>
		/// Gets or sets the first part of the
		/// <see cref="IVPS7RefListDataItem.AddressOffset"/> split by "."
		/// </summary>
		/// <remarks>This is a structure hirarchie number and not required for all
		/// operand or address types</remarks>
	    int AddressOffsetFirstPartAsInteger { get; set; }

		/// <summary>
		/// Gets or sets the flag indicating if
		/// <see cref="IVPS7RefListDataItem.AddressOffsetFirstPartAsInteger"/>
		/// contains a meaningful value or not.
		/// </summary>
		/// <remarks>This is a structure hirarchie number and not required for all
		/// operand or address types</remarks>
		/// <value>
		///   <c>true</c> if this instance is <see cref="IVPS7RefListDataItem.AddressOffsetFirstPartAsInteger" /> a integer; otherwise, <c>false</c>.
		/// </value>
	    bool IsAddressOffsetFirstPartAInteger { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whice syntax we display in the current text line.
        /// </summary>
        /// <value>Syntax-value.</value>
        ushort Syntax { get; set; }

		/// <summary>
		/// Gets or sets the source address type.
		/// </summary>
		/// <value>
		/// The type of the source address.
		/// </value>
		/// <value>The type of the source address.</value>
        EVPS7VariableOperandType Operandtype { get; set; }

		/// <summary>
		/// Gets or sets the info on address.
		/// </summary>
		/// <remarks>
		/// e.g. 0x83 for application dependend access on DO areas
		/// This information is mostly only necessary if you already load a XML file from storage.
		/// </remarks>
		/// <value>
		/// The info on address.
		/// </value>
        string AddInfo { get; set; }

        /// <summary>
        /// Gets Link to  IvpCode-Every Ref-Item have an IvpCode.
        /// </summary>
        string IlCode { get; }

        /// <summary>
        /// Gets or sets the block symbol.
        /// </summary>
        /// <value>
        /// The block symbol.
        /// </value>
        string BlockSymbol { get; set; }

		/// <summary>
		/// Gets or sets the code network where this data item was filled
		/// </summary>
		/// <value>
		/// The code network.
		/// </value>
		/// <value>The code network.</value>
        IVPS7CodeNetwork CodeNetwork { get; set; }

    }
}
