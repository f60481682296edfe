using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.IxbezaFake
{
    /// <summary>
    /// Folder node under a code unit group. Every folder, whatever its caption, holds exactly one
    /// "Main Program" leaf.
    /// </summary>
    internal class VPIxbezaFakeItemCodeUnitFolder : IVPItemUIOwner, IVPTreeItemExtension
    {
        #region Properties
        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>
        /// The caption.
        /// </value>
        public string Caption { get; set; }
        #endregion

        #region Properties: IVPItemUIOwner
        /// <summary>
        /// Gets the flag that tells if all object change notification is suspended.
        /// </summary>
        /// <value>
        ///   <c>true</c> if all object change notification is suspended; otherwise, <c>false</c>.
        /// </value>
        public bool IsObjectChangeNotificationSuspended
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the UI of the items.
        /// </summary>
        /// <value>
        /// The UI of the items.
        /// </value>
        public IVPItemUI ItemUI { get; set; }
        #endregion

        #region Properties: IVPTreeItemExtension
        /// <summary>
        /// Gets the tree item caption.
        /// </summary>
        /// <value>
        /// The tree caption.
        /// </value>
        public string TreeCaption
        {
            get { return Caption; }
        }

        /// <summary>
        /// Gets the tree items with UI elements.
        /// </summary>
        /// <value>
        /// The tree items.
        /// </value>
        public IEnumerable<object> TreeItems
        {
            get
            {
                // A new leaf is built on every enumeration, so repeated reads of TreeItems give
                // distinct objects.
                yield return new VPIxbezaFakeItemCodeUnitMain { Caption = "Main Program" }.ItemUI.ItemTree;
            }
        }

        /// <summary>
        /// Gets the business items of the tree.
        /// </summary>
        /// <value>
        /// The tree business items.
        /// </value>
        public IEnumerable<VPObject> TreeBusinessItems
        {
            get
            {
                // Yields one null element rather than nothing, so consumers must tolerate a null
                // entry.
                yield return null;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VPIxbezaFakeItemCodeUnitFolder"/> class.
        /// </summary>
        public VPIxbezaFakeItemCodeUnitFolder()
        {
            ItemUI = new VPItemUI(this) { IsItemTree = true };
            ItemUI.ItemTree.IsVisible = true;
        }
    }
}
