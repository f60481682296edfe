using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.IxbezaFake
{
    /// <summary>
    /// Leaf node of the placeholder tree. It has no children and no business items.
    /// </summary>
    internal class VPIxbezaFakeItemCodeUnitMain : IVPItemUIOwner, IVPTreeItemExtension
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
                // Yields one null element rather than an empty sequence. Consumers that expand
                // this node receive a single null child.
                yield return null;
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
                yield return null;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VPIxbezaFakeItemCodeUnitMain"/> class.
        /// </summary>
        public VPIxbezaFakeItemCodeUnitMain()
        {
            ItemUI = new VPItemUI(this) { IsItemTree = true };
            ItemUI.ItemTree.IsVisible = true;
            // Sets both the collapsed and expanded image to the same icon, so the leaf looks the
            // same in either state.
            ItemUI.ImageSource = ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/S7Code/CodeUnitOB_16.png";
        }
    }
}
