using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.IxbezaFake
{
	/// <summary>
	/// Root of the placeholder "MC Program" tree. It holds no business data and only yields the two
	/// fixed code unit groups below.
	/// </summary>
	internal class VPIxbezaFakeItems : IVPItemUIOwner, IVPTreeItemExtension
	{
		#region Properties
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
			get { return "MC Program"; }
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
				// Each access to TreeItems builds new child objects, so callers get fresh tree
				// nodes rather than cached ones.
				yield return new VPIxbezaFakeItemCodeUnits {Caption = "Ladder program"}.ItemUI.ItemTree;
				yield return new VPIxbezaFakeItemCodeUnits {Caption = "Motion program"}.ItemUI.ItemTree;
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
				// Yields a single null rather than an empty sequence, so consumers see one element
				// and must tolerate a null entry.
				yield return null;
			}
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="VPIxbezaFakeItems"/> class.
		/// </summary>
		public VPIxbezaFakeItems()
		{
			// ItemUI must exist before ItemTree is touched on the next line, because ItemTree is
			// reached through it.
			ItemUI = new VPItemUI(this) {IsItemTree = true};
			ItemUI.ItemTree.IsVisible = true;
			ItemUI.ImageSource = ItemUI.ExpandedImageSource = "/Pelnolia.VPSystem.VPGui;component/Images/CodeProject16.png";
		}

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
	}
}
