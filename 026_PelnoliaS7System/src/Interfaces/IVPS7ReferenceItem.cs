using System.Collections.Generic;
using System.Xml.Linq;
using Pelnolia.S7System.Contracts.Blocks;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7ReferenceItem
    /// </summary>
    public interface IVPS7ReferenceItem
    {
        /// <summary>
        /// Gets or sets the type of the blocktype 
        /// that the inherited reference item represents 
        /// </summary>
        /// <remarks>Each inherited class contains other
        /// asso informaion about a special kind of block(like FC,FB,DB)<see cref="Pelnolia.S7System.S7Block.VPS7BlockType"/></remarks>
        Pelnolia.S7System.S7Block.VPS7BlockType BlockType { get; set; }

        /// <summary>
        /// Gets the name of the reference item.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets or sets the time stamp
        /// that the inherited reference item represents 
        /// </summary>
        S7TimeStamp TimeStamp { get; set; }

        /// <summary>
        /// Gets the item list of <see cref="IVPS7RefListDataItem"/>
        /// for this reference item
        /// </summary>
        List<IVPS7RefListDataItem> ItemList { get; }

        /// <summary>
        /// evoked by the dispose method
        /// </summary>
        void OnDispose();

        /// <summary>
        /// Extracts the reference item from the given Xml <paramref name="xelement"/>
        /// <see cref="XElement"/>.
        /// </summary>
        /// <param name="xelement">The xelement.</param>
        /// <returns><c>true</c> if extracting was successfull; otherwise, <c>false</c></returns>
        bool ExtractXml(XElement xelement);
	
		/// <summary>
		/// Writes the Xml <see cref="XElement"/> element
		/// </summary>
		/// <returns>
		/// The xml <see cref="XElement"/> element
		/// </returns>
        XElement CreateXml();
    }
}
