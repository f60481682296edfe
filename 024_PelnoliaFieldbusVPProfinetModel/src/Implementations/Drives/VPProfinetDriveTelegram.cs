/*
 * Models an option module ("telegram") on a VPProfinetDriveDevice, where every size and address is
 * read from and written to its main GSDML submodule. The nested creator, registered through
 * RegisterCreator, builds instances only for the supported drive and category combinations. The
 * constructor links the GSDML module that matches the stored productCode. It then either creates
 * default submodules, for new or copied items, or takes the diagnostic address from an existing IO
 * element. If an instance reaches a project without submodules, it builds them when it gets the
 * AddedToProject message and registers with the owner device's address manager.
 */
using System;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.Drives
{
	public class VPProfinetDriveTelegram : VPComponentDriveOptionModule, IVPProfinetGsdmlModule
	{

		#region Fields

		private readonly VPProfinetDriveDevice _driveDevice;

		#endregion

		#region Constructors

		/// <summary>
		/// Adds the nested creator to the component factory singleton and returns the factory's
		/// result.
		/// </summary>
		public static bool RegisterCreator()
		{
			return VPComponentFactory.Instance.RegisterCreator(new VPProfinetDriveTelegramCreator());
		}

		private VPProfinetDriveTelegram(VPProfinetDriveDevice driveDevice, IVPItemDataObject data, IVPProject ownerProject, bool initialize)
			:
				base(driveDevice, data, ownerProject)
		{
			_driveDevice = driveDevice;

			// When no submodule exists yet, as for a freshly created item, this returns without
			// effect; the stored addresses are read again after submodules are created on
			// AddedToProject.
			this.ReadStartAndDiagnosticAddressFromDb();

			SetGsdmlModuleRef();

			if (initialize)
			{
				if (GsdmlModuleRef != null)
				{
					var profinetModuleItem = GsdmlModuleRef.ModuleReference;
					if (profinetModuleItem != null)
					{
						VPProfinetHelper.CreateDefaultSubModules(this, profinetModuleItem, driveDevice.AddressManager);
						// Bit sizes follow the byte sizes of the new main submodule, e.g. 4 input
						// bytes give 32 input bits, and are also saved into the item definitions.
						this.BitSizeOutput = this.ByteSizeOutput*8;
						this.BitSizeInput = this.ByteSizeInput*8;
						ItemData.Definitions.SetValue("bitSizeInput", "value", BitSizeInput);
						ItemData.Definitions.SetValue("bitSizeOutput", "value", BitSizeOutput);
						// Only a main submodule marked as carrying a diagnostic address gets the
						// configured base diagnostic address.
						if (MainSubModule.IsDiagnosticAddress)
							DiagnosticAddress = VPProfinetConfiguration.BaseDiagnosticAddress;
					}
				}
			}
			else
			{
				var io = SubItems.OfType<IVPElementIo>().FirstOrDefault();
				if (io != null)
				{
					// This goes through the DiagnosticAddress setter, so it writes to the main
					// submodule and notifies observers unless the value is unchanged.
					this.DiagnosticAddress = io.DiagnosticAddress;
				}
			}
		}

		#endregion

		#region Properties

		public IElemParameter ElemParameter
		{
			get
			{
				return SubItems.OfType<IElemParameter>().FirstOrDefault();
			}
		}

		public IElemVariables ElemVariables 
		{
			get
			{
				return SubItems.OfType<IElemVariables>().FirstOrDefault();
			}
		}

		public bool HasExternalVariablesDefinition
		{
			get
			{
				// Constant: this module always reports an external variables definition.
				return true;
			}
		}

		public IElemVariablesConfiguration VariablesConfiguration
		{
			get
			{
				return ElemVariables?.VariablesConfiguration;
			}
		}

		public VPModuleItemRef GsdmlModuleRef { get; private set; }

		public VPModuleItem GsdmlModuleItem
		{
			get
			{
				return GsdmlModuleRef?.ModuleReference;
			}
		}

		public VPProfinetGsdmlElementIo MainSubModule
		{
			get
			{
				// Picks the IO submodule with the lowest ChildSlot, e.g. slots 3, 1, 2 give slot
				// 1. With no submodules FirstOrDefault never runs the predicate, so Min is not
				// called and the result is null.
				return SubItems.OfType<VPProfinetGsdmlElementIo>().FirstOrDefault(m => m.ChildSlot == SubItems.OfType<VPProfinetGsdmlElementIo>().Min(r => r.ChildSlot));
			}
		}

		public override EVPBusType BusType
		{
			get { return EVPBusType.Profinet; }
		}

		public override int ByteSizeInput
		{
			// Each size property reads 0 when there is no main submodule, and its setter then does
			// nothing.
			get { return MainSubModule?.ByteSizeInput ?? 0; }
			set
			{
				if (MainSubModule != null)
				{
					MainSubModule.ByteSizeInput = value;
				}
			}
		}

		public override int BitSizeInput
		{
			get { return MainSubModule?.BitSizeInput ?? 0; }
			set
			{
				if (MainSubModule != null)
				{
					MainSubModule.BitSizeInput = value;
				}
			}
		}

		public override int ByteSizeOutput
		{
			get { return MainSubModule?.ByteSizeOutput ?? 0; }
			set
			{
				if (MainSubModule != null)
				{
					MainSubModule.ByteSizeOutput = value;
				}
			}
		}

		public override int BitSizeOutput
		{
			get { return MainSubModule?.BitSizeOutput ?? 0; }
			set
			{
				if (MainSubModule != null)
				{
					MainSubModule.BitSizeOutput = value;
				}
			}
		}

		public override int InputStartAddress
		{
			get { return MainSubModule?.InputStartAdress ?? 0; }
			set
			{
				if (MainSubModule != null)
				{
					// An unchanged value returns early, so no modify notification, change flag or
					// address-change update is raised.
					if (MainSubModule.InputStartAdress == value)
						return;
					MainSubModule.InputStartAdress = value;
					UpdateObservers(EVPObjectAction.Modify);
					this.SetObjectAsChanged();
					this.RaisePropertyChanged(p => p.InputStartAddress, true);
					this.SetAddressChange(this);
				}
			}
		}

		public override int OutputStartAddress
		{
			get { return MainSubModule?.OutputStartAdress ?? 0; }
			set
			{
				if (MainSubModule != null)
				{
					if (MainSubModule.OutputStartAdress == value)
						return;
					MainSubModule.OutputStartAdress = value;
					UpdateObservers(EVPObjectAction.Modify);
					this.SetObjectAsChanged();
					this.RaisePropertyChanged(p => p.OutputStartAddress, true);
					this.SetAddressChange(this);
				}
			}
		}

		public override int DiagnosticAddress
		{
			get { return MainSubModule?.DiagnosticAddress ?? 0; }
			set
			{
				if (MainSubModule != null)
				{
					if (MainSubModule.DiagnosticAddress == value)
						return;
					MainSubModule.DiagnosticAddress = value;
					UpdateObservers(EVPObjectAction.Modify);
					this.SetObjectAsChanged();
					this.RaisePropertyChanged(p => p.DiagnosticAddress, true);
					this.SetAddressChange(this);
				}
			}
		}

		public override uint ProductCode { get; }

		public override uint VendorId { get; }

		/// <summary> Mapping element of the telegram, null while it has none. </summary>
		public override IVPElemS7MotionControlMapping MotionControlMapping => SubItems.OfType<IVPElemS7MotionControlMapping>().FirstOrDefault();

		#endregion

		#region Methods

		#region Static

		/// <summary>
		/// Passes the file name and device order number to the GSDML file manager and returns its
		/// result.
		/// </summary>
		protected static VPGsdmlFile LoadGsdmlFile(string fileName, string orderNumberOfDevice)
		{
			return VPGsdmlFileManager.Instance.ExistsGsdmlFile(fileName, true, orderNumberOfDevice);
		}

		#endregion

		#region Private 

		private void ReadStartAndDiagnosticAddressFromDb()
		{
			if (MainSubModule == null)
				return;
			int i;
			// A stored value that is missing or not an integer leaves the submodule's current
			// input or output start address as it is.
			if (int.TryParse(ItemData.Configurations.GetValue("inputStartAddress", "value"), out i))
			{
				MainSubModule.InputStartAdress = i;
			}
			if (int.TryParse(ItemData.Configurations.GetValue("outputStartAddress", "value"), out i))
			{
				MainSubModule.OutputStartAdress = i;
			}
			if (!int.TryParse(ItemData.Configurations.GetValue("diagnosticAddress", "value"), out i))
			{
				// Without a stored diagnostic address, a negative value on the submodule is
				// clamped to 0.
				if (MainSubModule.DiagnosticAddress < 0)
					MainSubModule.DiagnosticAddress = 0;
			}
			else
			{
				MainSubModule.DiagnosticAddress = i;
			}
		}

		public override void SendMessageToAllSubItems(UInt32 messageId)
		{
			if (EVPMessageId.AddedToProject == messageId)
			{
				// On copy MainSubModule may not exist, because the object has not been initialized, jet.
				if (MainSubModule == null && _driveDevice?.AddressManager != null)
				{
					if (GsdmlModuleItem != null)
						VPProfinetHelper.CreateDefaultSubModules(this, GsdmlModuleItem, _driveDevice.AddressManager);
					// Reloads stored addresses now that the submodules exist, then registers this
					// module with the owning device's address manager.
					this.ReadStartAndDiagnosticAddressFromDb();

					var iDev = ItemOwner as IVPDevice;
					iDev?.AddressManager?.AppendNewItem(this);
				}
				// This message is never forwarded to the base, even when this block is
				// skipped.
				return;
			}

			base.SendMessageToAllSubItems(messageId);
		}

		public override void Init()
		{
			// The module reference is resolved again before base initialization, which may depend
			// on GsdmlModuleRef.
			SetGsdmlModuleRef();
			base.Init();
		}

		private void SetGsdmlModuleRef()
		{
			// Uses the first component of the drive that holds a VPProfinetSlaveElementDrive. If
			// there is none, GsdmlModuleRef keeps its earlier value.
			var first = _driveDevice.Components.FirstOrDefault(c => c.Elements.OfType<VPProfinetSlaveElementDrive>().FirstOrDefault() != null);
			if(first != null)
			{
				var moduleId = ItemData.Definitions.GetValue("productCode", "value");
				// productCode must hold integer text, otherwise int.Parse throws. It is compared
				// with each module's ident number, and GsdmlModuleRef becomes null when no
				// access-point module matches.
				var profinetModuleId = int.Parse(moduleId);
				var element = first.Elements.OfType<VPProfinetSlaveElementDrive>().First();
				GsdmlModuleRef =
					element.AccessPointItem?.ModuleItemReferences.FirstOrDefault(
						moduleRef => moduleRef.ModuleReference.ModuleIdentNumberAsValue == profinetModuleId);
			}
		}
		#endregion

		#endregion

		#region Inner Class (VPProfinetDriveTelegramCreator)

		private sealed class VPProfinetDriveTelegramCreator : VPComponentFactoryCreator
		{
			#region Methods

			public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
			{
				// The creator returns null for null data, for owners that are not Profinet drive
				// devices, and for any type or category combination not listed below.
				if (data == null)
					return null;
				var driveDevice = owner as VPProfinetDriveDevice;
				if (driveDevice == null)
					return null;

				if (driveDevice.ItemData.ItemBaseType.Value == "sigma5Drive" ||
				    data.ItemCategory.Value == "optionModuleSiep3")
				{
					if ("optionModuleIo" == data.ItemType.Value)
					{
						// A copy has its copied submodules removed and is then fully initialized,
						// so it receives fresh default submodules.
						if (data.Configurations.GetValue("ISCOPY", "value") == "1")
						{
							VPProfinetHelper.RemoveSubmodulesFromCopy(data);
							return new VPProfinetDriveTelegram(driveDevice, data, ownerProject, true);
						}
						else
						{
							// Only items whose owner is a catalog item are initialized with
							// defaults. Others are loaded as existing items and keep their stored
							// sub items.
							return new VPProfinetDriveTelegram(driveDevice, data, ownerProject,
								data.OwnerItem is VPSystem.VPManagement.Catalogmanagement.IVPCatalogItem);
						}
					}
				}

				if (driveDevice.ItemData.ItemBaseType.Value == "sigma7Drive")
				{
					// For sigma7Drive, only the DC and AC option module categories are accepted,
					// and with the same copy and catalog handling as above.
					if (data.ItemCategory.Value == "optionModuleSigma7Dc" ||
						data.ItemCategory.Value == "optionModuleSigma7Ac")
					{
						if ("optionModuleIo" == data.ItemType.Value)
						{
							if (data.Configurations.GetValue("ISCOPY", "value") == "1")
							{
								VPProfinetHelper.RemoveSubmodulesFromCopy(data);
								return new VPProfinetDriveTelegram(driveDevice, data, ownerProject, true);
							}
							else
							{
								return new VPProfinetDriveTelegram(driveDevice, data, ownerProject,
									data.OwnerItem is VPSystem.VPManagement.Catalogmanagement.IVPCatalogItem);
							}
						}
					}
				}

				return null;
			}

			#endregion
		}

		#endregion
	}
}
