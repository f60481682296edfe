using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.Contracts.Blocks;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Filter defintion for a IvpS7ReferenceList
    /// </summary>
    public interface IVPS7ReferenceListFilter : IVPExchangeable
    {
        /// <summary>
        /// Storage for per-operand enabled flags and ranges.
        /// </summary>
        IVPS7ReferenceListFilterDataProvider S7ReferenceListFilterDataProvider { get; }

        /// <summary>
        /// Gets the s7 refl block: IvpS7RefListBlock.
        /// </summary>
        /// <value>The block group list.</value>
        List<IVPS7RefListBlockGroup> BlockGroups { get; }

        /// <summary>
        /// Gets the s7 ref list item: IvpS7RefListItem
        /// </summary>
        /// <value>The ref list items.</value>
        List<IVPS7ReferenceListFilterItem> FilterItems { get; }

        /// <summary>
        /// Gets the filter items that are boolean
        /// </summary>
        List<IVPS7ReferenceListBooleanFilterItem> FilterItemsBoolean { get; }

        /// <summary>
        /// Determines if this instance is initializing (at startup or during reset)
        /// <see cref="bool"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is initializing; otherwise, <c>false</c>.
        /// </value>
        bool IsInitializing { get; set; }

        /// <summary>
        /// Gets a value indicating whether is changed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is changed; otherwise, <c>false</c>.
        /// </value>
        bool IsChanged { get; }

        /// <summary>
        /// Determines if this instance setting where changed <see cref="bool"/>
        /// </summary>
        /// <value>
        ///   <c>true</c> if [settings were changed]; otherwise, <c>false</c>.
        /// </value>
        bool SettingsWereChanged { get; set; }

        /// <summary>
        /// Determines if this instance is expanded <see cref="bool"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Determines if this instance is updating <see cref="bool"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is updating; otherwise, <c>false</c>.
        /// </value>
        bool IsUpdating { get; set; }

        /// <summary>
        /// Gets or sets the state of the block group check all selected <see cref="bool?"/>.
        /// </summary>
        /// <value>
        /// The state of the block group check all selected.
        /// </value>
        bool? CheckBoxAll { get; set; }

        /// <summary>
        /// Gets or sets the state of the block group operands all selected <see cref="bool?"/>.
        /// </summary>
        /// <value>
        /// The state of the block group operands all._selected.
        /// </value>
        bool? AllOperands { get; set; }

        /// <summary>
        /// Adds the block.
        /// </summary>
        /// <param name="s7RefListBlock">The s7 code block.</param>
        void AddBlock(IVPS7RefListBlock s7RefListBlock);

        /// <summary>
        /// Cleanups the block lists.
        /// </summary>
        /// <param name="existingBlockTypes">The existing block types.</param>
        void CleanUpBlockList(List<EVPBlockTypes> existingBlockTypes);

        /// <summary>
        /// Is filter item enabled
        /// </summary>
        /// <param name="blockType"></param>
        bool IsFilterEnabledForBlockType(IVPS7BlockType blockType);

        /// <summary>
        /// Adds the symbols.
        /// </summary>
        /// <param name="symbolCache">The symbol cache.</param>
        void AddSymbols(IVPSymbolicCache symbolCache);

        /// <summary>
        /// Gets the group that matches the block type.
        /// </summary>
        IVPS7RefListBlockGroup GetBlockGroup(EVPBlockTypes blockType);

        /// <summary>
        /// Raised when checkbox states in the filter change.
        /// </summary>
        event EventHandler<System.EventArgs> CheckBoxesChanged;

        /// <summary>
        /// Updates the overall checkbox state after a group selection changes.
        /// </summary>
        void GroupSelectionChanged();
    }
}
