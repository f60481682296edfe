namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
	using System;
	using System.ComponentModel;
	using System.Linq;

	using Pelnolia.VPSystem.VPManagement.Consistency;
	using Pelnolia.VPSystem.VPObjects.Bus;
	using Pelnolia.VPSystem.VPObjects.VPActionObjects;
	using Pelnolia.VPSystem.VPObjects.VPComponents;
	using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
	using Pelnolia.VPSystem.VPObjects.VPData;
	using Pelnolia.VPSystem.VPObjects.VPFactories;
	using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
	using Pelnolia.VPSystem.VPObjects.VPModuls.FeatureSet;
	using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
	using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
	using Pelnolia.VPSystem.VPTypes.Extension;

	/// <summary>
	/// Device for the CpuSlio
	/// is the communication partner of the PG / PC device.
	/// </summary>
	public class VPCpuSlioDevice : VPCpuDevice, IVPCpuSlioDevice, IVPFeatureSetConfigOwner
	{
		/// <summary>
		/// Register the Creator in the die Factory
		/// </summary>
		/// <returns>
		/// bool if register was successful
		/// </returns>
		public static bool RegisterCreator()
		{
			// Called once at startup so the factory can build SLIO devices; returns whether the
			// factory accepted this creator.
			return VPItemFactory.Instance.RegisterCreator(new VPCpuSlioDeviceCreator());
		}

		/// <summary>
		/// CreatorClass for VPCpuSlioDevice
		/// </summary>
		private sealed class VPCpuSlioDeviceCreator : VPItemFactoryCreator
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
				// A null data object is declined with null so that other creators can be tried.
				if (data == null)
				{
					return null;
				}

				// Only device data with base type "cpuSlio" is accepted here; anything else
				// returns null.
				if (data.ItemClass.Value == "device" && data.ItemCategory.Value == "cpuDevice" && data.ItemBaseType.Value == "cpuSlio")
				{
					var catItem = data.OwnerItem as Pelnolia.VPSystem.VPManagement.Catalogmanagement.IVPCatalogItem;
					var device = new VPCpuSlioDevice(owner, data, ownerProject);
					// A catalog item with a real id narrows the component filter to that item;
					// otherwise the SLIO filter applies.
					if (catItem != null && catItem.Id != Guid.Empty)
					{
						device.ComponentFilter = new[] { catItem.Id };
					}
					else
					{
						device.ComponentFilter = new[] { Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters.VPCatalogItemFilterIds.FilterSLIO };
					}

					return device;
				}

				return null;
			}
		}

		#region IVPFeatureSetConfigOwner

		/// <summary>
		/// Gets the FeatureSetConfigTemplatePath
		/// </summary>
		/// <value>A relative QBath</value>
		public string FeatureSetConfigTemplatePath
		{
			get
			{
				// Relative path of the feature set template for this device type.
				return "Templates/FeatureSetsSystemSLIO.xml";
			}
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="VPCpuSlioDevice"/> class.
		/// </summary>
		/// <param name="owner">The owner is the system which who use this.</param>
		/// <param name="data">The data.</param>
		/// <param name="ownerProject">The owner project.</param>
		public VPCpuSlioDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
			: base(owner, data, ownerProject)
		{
			this.ComponentRackType = EVPDeviceRackType.CPUSlio;
			// Runs after the base constructor so the stored definitions are already there to read
			// and fill in.
			this.SetCpuInfoOldProjects();
		}

		/// <summary>
		/// set the CPU informations old project for the value in Definitions
		/// </summary>
		private void SetCpuInfoOldProjects()
		{
			// Older projects may lack these entries; each missing or empty value is filled with a
			// default and written back, so the next load finds it present. Values that already
			// exist are left unchanged.
			if (String.IsNullOrEmpty(this.ItemData.Definitions.GetValue("countOfAdapterModuls", "value")))
			{
				this.CountOfPlcAdapterModuls = 0;
				this.ItemData.Definitions.SetValue("countOfAdapterModuls", "value", this.CountOfPlcAdapterModuls);
			}

			if (String.IsNullOrEmpty(this.ItemData.Definitions.GetValue("countOfLocalModuls", "value")))
			{
				// Missing local module count defaults to 64 for both the current and default
				// values.
				this.CountOfLocalModuls = this.DefaultCountOfLocalModuls = 64;
				this.ItemData.Definitions.SetValue("countOfLocalModuls", "value", this.CountOfLocalModuls);
			}

			if (String.IsNullOrEmpty(this.ItemData.Definitions.GetValue("maxCountOfComponentStructures", "value")))
			{
				// Missing structure limit defaults to one component structure.
				this.HardwareStructur.MaxCountOfComponentStructurs = 1;
				this.ItemData.Definitions.SetValue("maxCountOfComponentStructures", "value", this.HardwareStructur.MaxCountOfComponentStructurs);
			}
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
			// The base checks come first; a refusal there returns false at once.
			bool next = base.TestAddItem(data, modulNumber, rackNumber);
			if (next == false)
			{
				return false;
			}

			// Only plain or coated SLIO components pass, and they must also match this device's
			// own category.
			if (data.ItemClass.Value != "component" || (data.ItemCategory.Value != "componentSLIO" && data.ItemCategory.Value != "componentSLIOCoating"))
			{
				next = false;
			}

			return next && this.IsCategoryEqual(data);
		}

		/// <summary>
		/// Determines whether [is category equal] [the specified data].
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns>is the ItemCategory same</returns>
		private bool IsCategoryEqual(IVPItemDataObject data)
		{
			// Coated devices take only coated components; plain slioDevice or cpuDevice take only
			// plain SLIO components. Any other device category accepts nothing.
			if ((this.ItemData.ItemCategory.Value == "slioDeviceCoating" && data.ItemCategory.Value == "componentSLIOCoating") ||
				((this.ItemData.ItemCategory.Value == "slioDevice" || this.ItemData.ItemCategory.Value == "cpuDevice") && data.ItemCategory.Value == "componentSLIO"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Add a new Slio-Component
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="modulNumber">The modul number.</param>
		/// <param name="rackNumber">The rack number.</param>
		/// <param name="automaticImComplete">if set to <c>true</c> [automatic im complete].</param>
		/// <returns>
		/// a component from the type VPComponent
		/// </returns>
		public override VPComponent AddComponent(IVPItemDataObject data, int modulNumber, int rackNumber = 0, bool automaticImComplete = true)
		{
			// The base adds the component; the TPA number is set only afterwards, on the component
			// it returned.
			VPComponent component = base.AddComponent(data, modulNumber, rackNumber, automaticImComplete);
			var busComponentOwner = component as IVPBusComponent;
			// This applies only to bus components that support TPA; a null or non-bus result is
			// returned unchanged.
			if (busComponentOwner != null && busComponentOwner.SupportTpa)
			{
				var cpu = this.MainPlc as ICmpCpu;
				if (cpu != null && cpu.Ob61Settings != null)
				{
					// When the main PLC's OB61 settings ask for automatic setup of new local
					// modules, the new module gets TPA number 1.
					if (cpu.Ob61Settings.IsAutomaticSettingForNewLocalModules)
					{
						busComponentOwner.TpaNumber = 1;
					}
				}
			}

			return component;
		}
	}
}
