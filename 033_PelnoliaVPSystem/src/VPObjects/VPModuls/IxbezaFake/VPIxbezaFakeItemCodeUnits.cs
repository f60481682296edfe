using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.IxbezaFake
{
	/// <summary>
	/// Code unit group node. Which folders it shows depends only on its Caption text.
	/// </summary>
	internal class VPIxbezaFakeItemCodeUnits : IVPItemUIOwner, IVPTreeItemExtension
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
                // Caption is compared by exact, case-sensitive text. Any caption other than
                // "Ladder program", including null, falls through to the motion program folders.
                if (Caption == "Ladder program")
                {
                    yield return new VPIxbezaFakeItemCodeUnitFolder { Caption = "High-speed" }.ItemUI.ItemTree;
                    yield return new VPIxbezaFakeItemCodeUnitFolder { Caption = "Low-speed" }.ItemUI.ItemTree;
                    yield return new VPIxbezaFakeItemCodeUnitFolder { Caption = "Start" }.ItemUI.ItemTree;
                    yield return new VPIxbezaFakeItemCodeUnitFolder { Caption = "Interrupt" }.ItemUI.ItemTree;
                    yield return new VPIxbezaFakeItemCodeUnitFolder { Caption = "Function" }.ItemUI.ItemTree;
                }
                else
                {
                    // Reached for "Motion program" and for every other caption.
                    yield return new VPIxbezaFakeItemCodeUnitFolder { Caption = "Main program" }.ItemUI.ItemTree;
                    yield return new VPIxbezaFakeItemCodeUnitFolder { Caption = "Sub program" }.ItemUI.ItemTree;
                }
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
				// Yields one null element instead of an empty sequence, so consumers must skip
				// null entries.
				yield return null;
			}
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="VPIxbezaFakeItemCodeUnits"/> class.
		/// </summary>
		public VPIxbezaFakeItemCodeUnits()
		{
			// VPItemUI receives this owner in the constructor, so Caption is still unset at this
			// point. It is assigned later by the object initializer.
			ItemUI = new VPItemUI(this) {IsItemTree = true};
			ItemUI.ItemTree.IsVisible = true;
		}
	}
}
