namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
	using System;

	using Pelnolia.VPSystem.VPObjects.VPComponents;
	using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
	using Pelnolia.VPSystem.VPObjects.VPData;
	using Pelnolia.VPSystem.VPObjects.VPFactories;
	using Pelnolia.VPSystem.VPObjects.VPModuls;
	using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
	using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

	/// <summary>
	/// Device for the CPU200 CPU Type.
	///
	/// </summary>
	public class VPCpu200Device : VPCpu300Device, IVPCpu200Device
	{
		/// <summary>
		/// Register the Creator in the die Factory
		/// </summary>
		/// <returns>
		/// bool if Register is successful
		/// </returns>
		public static bool RegisterCreator()
		{
			// Called once at startup so the factory can build CPU200 devices from project or
			// catalog data; the result reports whether the factory accepted this creator.
			return VPItemFactory.Instance.RegisterCreator(new VPCpu200DeviceCreator());
		}

		/// <summary>
		/// Devices the creator.
		/// </summary>
		private sealed class VPCpu200DeviceCreator : VPItemFactoryCreator
		{
			/// <summary>
			/// creates the item.
			/// </summary>
			/// <param name="owner">The owner.</param>
			/// <param name="data">The data.</param>
			/// <param name="ownerProject">The owner project.</param>
			/// <returns>creates an item.</returns>
			public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
			{
				// A null data object is declined with null, so the factory can go on to other
				// creators.
				if (data == null)
				{
					return null;
				}

				// All three keys must match exactly; any other combination returns null so that
				// another creator can claim the data.
				if (data.ItemClass.Value == "device" && data.ItemCategory.Value == "cpuDevice" && data.ItemBaseType.Value == "cpu200")
				{
					var catItem = data.OwnerItem as Pelnolia.VPSystem.VPManagement.Catalogmanagement.IVPCatalogItem;
					var device = new VPCpu200Device(owner, data, ownerProject);
					// A catalog item with a real id restricts the component filter to that item;
					// otherwise the general 200 filter is used.
					if (catItem != null && catItem.Id != Guid.Empty)
					{
						device.ComponentFilter = new[] { catItem.Id };
					}
					else
					{
						device.ComponentFilter = new[] { Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters.VPCatalogItemFilterIds.Filter200 };
					}

					return device;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets a filter which description is similar to a empty slot
		/// </summary>
		/// <value>Delegat to the dependence plaseholder is empty</value>
		protected override Func<IVPComponentPlaceholder, bool> SlotFilterPredicate
		{
			get
			{
				// Only empty placeholders count as free slots for this device.
				return (placeHolder) => placeHolder.IsEmpty;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VPCpu200Device"/> class.
		/// </summary>
		/// <param name="owner">The owner is the system which who use this.</param>
		/// <param name="data">The data.</param>
		/// <param name="ownerProject">The owner project.</param>
		public VPCpu200Device(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
			: base(owner, data, ownerProject)
		{
			// The rack type is set before the limits, fixing this device to the CPU200 rack with
			// 32 local modules and exactly one component structure.
			this.ComponentRackType = EVPDeviceRackType.CPU200;
			// The current count and the default both start at 32.
			this.CountOfLocalModuls = this.DefaultCountOfLocalModuls = 32;
			this.HardwareStructur.CountOfComponentStructurs = 1;
			this.HardwareStructur.MaxCountOfComponentStructurs = 1;
			
			ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/CpuDevice200V_48.png";
			ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/CpuDevice200V_16.png";
		}

		/// <summary>
		/// Returns true if the item can add to the modulnumber
		/// </summary>
		/// <param name="data">thes data for this item</param>
		/// <param name="modulNumber">the modulenummber to add this item.</param>
		/// <param name="rackNumber">Number of the rack.</param>
		/// <returns>
		/// Returns true if the item can add to the modulnumber
		/// </returns>
		public override bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
		{
			// The base checks run first; a refusal there ends the test, whatever the category.
			bool next = base.TestAddItem(data, modulNumber, rackNumber);
			if (next == false)
			{
				return false;
			}

			// Only items of class "component" with category "component200V" can be placed;
			// everything else is refused.
			if (data.ItemClass.Value != "component" || data.ItemCategory.Value != "component200V")
			{
				next = false;
			}

			return next;
		}
	}
}
