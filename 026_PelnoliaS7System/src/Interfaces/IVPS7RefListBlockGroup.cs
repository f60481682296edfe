using System.Collections.ObjectModel;

using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
	/// <summary>
	/// Interface representing a group of code blocks in the reference list filter
	/// </summary>
    public interface IVPS7RefListBlockGroup
    {
		/// <summary>
		/// Gets or Set the name of the block group
		/// </summary>
        string Name { get; set; }

		/// <summary>
		/// Checkbox IsChecked for the entire block group
		/// </summary>
        bool? IsSelected { get; set; }

		/// <summary>
		/// Gets or sets the collection of code blocks <see cref Pelnolia.S7System.Interfaces.IVPS7RefListBlock" />
		/// </summary>
		/// <value>The block collection as list of blocks<see cref Pelnolia.S7System.Interfaces.IVPS7RefListBlock" />e.</value>
        ObservableCollection<IVPS7RefListBlock> Blocks { get; set; }

		/// <summary>
		/// Gets the count of blocks for this block group
		/// </summary>
        int Count { get; }

		/// <summary>
		/// Block group kind based on Enumaration <see cref Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes" />
		/// </summary>
		/// <value>The Block Group Type.</value>
        EVPBlockTypes Type { get; set; }

		/// <summary>
		/// Add block to <paramref name="blockType"/> collection
		/// </summary>
		/// <param name="blockType">Type of <see cref Pelnolia.S7System.Interfaces.IVPS7RefListBlock" />he block.</param>
		/// <returns><c>true</c> if add block to collection, <c>false</c> otherwise.</returns>
        bool AddBlock(IVPS7RefListBlock blockType);

		/// <summary>
		/// block selection within a group is changed
		/// </summary>
        void BlockSelectionChange();
    }
}
