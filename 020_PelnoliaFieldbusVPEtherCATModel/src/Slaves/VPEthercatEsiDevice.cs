/*
 * Models an EtherCAT slave device in the project tree. It can be built from an ESI catalog entry,
 * from an existing EcSlave, or from vendor, product and revision values saved in the item's
 * configuration. A private factory creator, registered through RegisterCreator, picks the source
 * and calls the protected constructor. The constructor resolves the ESI definition, passes
 * identity data to the fieldbus slave component and its element, and sets the icons. ExchangeData
 * writes that identity back under the same configuration keys the creator reads. Removing and
 * pasting E-bus slaves changes the EcSlave device model first, then the project components, then
 * notifies observers.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using EcCore;
using EcViewModel;
using Pelnolia.Fieldbus.VPEtherCAT;
using Pelnolia.Fieldbus.VPEtherCAT.Languages;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
	public class VPEthercatEsiDevice : VPExternalDevice
	{
		/// <summary>
		/// Builds a device only for item data whose class is "device" and whose category is
		/// "EsiDevice". For any other data it returns null.
		/// </summary>
		private class VPEthercatEsiDeviceCreator : VPItemFactoryCreator
		{
			public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
			{
				if (data == null)
				{
					return null;
				}
				if (data.ItemClass.Value == "device" && data.ItemCategory.Value == "EsiDevice")
				{
					// The sources are tried in a fixed order: the owning ESI catalog item, then an
					// owning EcSlave, then the ESI keys stored in the configuration.
					if (data.OwnerItem is VPEsiCatalogItem)
					{
						VPEsiSlave deviceSource = ((VPEsiCatalogItem)data.OwnerItem).DeviceSource;
						return new VPEthercatEsiDevice(owner, data, ownerProject, deviceSource, null);
					}
					if (data.OwnerItem is EcSlave)
					{
						return new VPEthercatEsiDevice(owner, data, ownerProject, null, data.OwnerItem as EcSlave);
					}
					// A vendor id is enough to enter this path. uint.Parse then also needs the
					// product code and revision to be numeric strings, or it throws.
					string value = data.Configurations.GetValue("EsiVendorId", "value");
					if (!string.IsNullOrEmpty(value))
					{
						string value2 = data.Configurations.GetValue("EsiProductCode", "value");
						string value3 = data.Configurations.GetValue("EsiRevisionNo", "value");
						VPEsiSlave esiDefinition = VPEsiFileManager.Instance.GetEsiDefinition(uint.Parse(value), uint.Parse(value2), uint.Parse(value3));
						return new VPEthercatEsiDevice(owner, data, ownerProject, esiDefinition, null);
					}
				}
				return null;
			}
		}

		public VPEsiSlave EsiSlave
		{
			get;
			set;
		}

		public EcSlave EcSlave
		{
			get;
			set;
		}

		/// <summary>
		/// When an EcSlave backs this device, only the single component folder that the ESI file
		/// manager returns for that slave is offered. Without an EcSlave, the base filter applies.
		/// </summary>
		public override Guid[] ComponentFilter
		{
			get
			{
				if (EcSlave != null)
				{
					return new Guid[]
					{
						VPEsiFileManager.Instance.GetComponentFolderId(EcSlave)
					};
				}
				return base.ComponentFilter;
			}
			set
			{
				base.ComponentFilter = value;
			}
		}

		public override string TreeCaption
		{
			get
			{
				if (this.EsiSlave != null)
				{
					// For example, a configured name "Axis" with ESI name "Sample" gives "Axis
					// [Sample]".
					return string.Format("{0} [{1}]", base.ItemData.Configurations.Name, this.EsiSlave.Name);
				}
				return base.TreeCaption;
			}
		}

		public override string ShortInfo
		{
			get
			{
				// The ESI name comes first, then the type from the slave's ENI information, then
				// the base text.
				if (this.EsiSlave != null)
				{
					return this.EsiSlave.Name;
				}
				if (EcSlave != null)
				{
					return EcSlave.EniSlave.SlaveConfig.Information.Type;
				}
				return base.ShortInfo;
			}
		}

		public static bool RegisterCreator()
		{
			return VPItemFactory.Instance.RegisterCreator(new VPEthercatEsiDeviceCreator());
		}

		/// <summary>
		/// Each caller passes exactly one of esiSlave and ecSlave. If both are null, or both are
		/// set, neither branch runs and EsiSlave and EcSlave stay null.
		/// </summary>
		protected VPEthercatEsiDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject, VPEsiSlave esiSlave, EcSlave ecSlave) : base(owner, data, ownerProject)
		{
			if (esiSlave == null && ecSlave != null)
			{
				EcSlave = ecSlave;
				// The ESI definition is looked up with the flag false first. It is looked up again
				// with the flag true only when the first lookup returns nothing.
				EsiSlave = VPEsiFileManager.Instance.GetEsiDefinition(ecSlave, false);
				
				if (EsiSlave == null)
				{
					EsiSlave = VPEsiFileManager.Instance.GetEsiDefinition(ecSlave, true);
				}
			}
			else if (esiSlave != null && ecSlave == null)
			{
				EsiSlave = esiSlave;
				base.ItemUI.BitmapImage = EsiSlave.Icon;
			}
			// The first sub-item implementing ICmpFieldbusSlave is taken as the slave component.
			// The coupler component and the slave element are reached through it.
			VPItem firstOrDefault = base.SubItems.FirstOrDefault((VPItem subItem) => subItem is ICmpFieldbusSlave);
			if (firstOrDefault != null)
			{
				VPEthercatSlaveExternalCouplerComponent vPEthercatSlaveExternalCouplerComponent = firstOrDefault as VPEthercatSlaveExternalCouplerComponent;
				if (vPEthercatSlaveExternalCouplerComponent != null)
				{
					vPEthercatSlaveExternalCouplerComponent.EsiSlave = EsiSlave;
					vPEthercatSlaveExternalCouplerComponent.Slave = EcSlave;
				}
				VPEthercatSlaveElement vPEthercatSlaveElement = firstOrDefault.SubItems.FirstOrDefault((VPItem subItem) => subItem is IElemFieldbusSlave) as VPEthercatSlaveElement;
				// The element takes its vendor id, product code and revision from the ESI device
				// row when a definition was resolved.
				if (vPEthercatSlaveElement != null && EsiSlave != null)
				{
					vPEthercatSlaveElement.VendorId = EsiSlave.DeviceRow.VendorRow.VendorId;
					vPEthercatSlaveElement.ProductCode = EsiSlave.DeviceRow.ProductCode;
					vPEthercatSlaveElement.RevisionsNumber = EsiSlave.DeviceRow.RevisionNo;
				}
				else if (vPEthercatSlaveElement != null && EsiSlave == null)
				{
					// Restore from config.
					string value = data.Configurations.GetValue("EsiVendorId", "value");
					// Each key is restored on its own; a missing or empty value leaves that
					// element field unchanged.
					if (!string.IsNullOrEmpty(value))
						vPEthercatSlaveElement.VendorId = Convert.ToUInt32(value);

					value = data.Configurations.GetValue("EsiProductCode", "value");
					if (!string.IsNullOrEmpty(value))
						vPEthercatSlaveElement.ProductCode = Convert.ToUInt32(value);

					value = data.Configurations.GetValue("EsiRevisionNo", "value");
					if (!string.IsNullOrEmpty(value))
						vPEthercatSlaveElement.RevisionsNumber = Convert.ToUInt32(value);
				}
			}
			base.HardwareStructur.CountOfComponentStructurs = 1;
			base.ComponentRackType = EVPDeviceRackType.UserDefinedFlexible;
			// A count of zero becomes 1; any other count is replaced by the number of components.
			// For example, 3 with four components gives 4.
			base.CountOfLocalModuls = ((base.CountOfLocalModuls == 0) ? 1 : base.Components.Count());
			if (EcSlave != null)
			{
				// The icon comes from the ENI bytes of the slave. If they convert to no image,
				// neither bitmap is set here.
				System.Windows.Media.Imaging.BitmapImage bitmapImage = EcUtility.ArrayToImage(EcSlave.EniSlave.IconAsBytes);
				if (bitmapImage != null)
				{
					base.ItemUI.BitmapImage = bitmapImage;
					base.ItemUI.ItemTree.ItemUI.BitmapImage = bitmapImage;
				}
			}
			else
			{
				base.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
				base.ItemUI.ItemTree.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
			}
			// The expanded image is set to the ESI icon on every path.
			base.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/ESI16.png";
		}

		public override bool RemoveComponent(VPComponent component, bool automaticImComplete = true, bool withQuestion = true)
		{
			IVPEthercatEbusComponent ebusSlaveComponent = component as IVPEthercatEbusComponent;
			// Only components that report themselves as E-bus slaves take the special path below;
			// all others go straight to the base removal.
			if (ebusSlaveComponent == null || !ebusSlaveComponent.IsEbusSlave)
			{
				return base.RemoveComponent(component, automaticImComplete, withQuestion);
			}
			// The user is asked once here, which is why the base call below passes withQuestion as
			// false.
			if (withQuestion && !VPDevice.ConfirmRemoveComponent(component))
			{
				return false;
			}
			bool result;
			try
			{
				// Single() throws unless there is exactly one fieldbus slave component with
				// exactly one slave element. That exception is wrapped below. IsFromFramework
				// stays true while the device model and the components are changed.
				IVPS7SEthercatConfiguration iVPS7SEthercatConfiguration = (IVPS7SEthercatConfiguration)base.Components.OfType<ICmpFieldbusSlave>().Single().SlaveElements.Single().FieldbusConfiguration;
				iVPS7SEthercatConfiguration.IsFromFramework = true;
				// The slave is removed from the EcDevice before the project component. If that
				// fails, an error is logged and a VPSystemException is thrown, so the component
				// stays in place.
				if (!EcSlave.Device.RemoveSlave3(ebusSlaveComponent.EBusSlave, false))
				{
					VPLoggingFunctions.Error(this, "Deleting Ebus Slave " + ebusSlaveComponent.EBusSlave.Name + " - type: " + ebusSlaveComponent.EBusSlave.Type + " failed");
					throw new VPSystemException(this, "EtherCATEsiDevic::RemoveComponent", string.Format(VPFieldbusEtherCATLanguageManager.Instance.GetText(61750016), ebusSlaveComponent.EBusSlave.Name));
				}
				// The slot is saved before removal and put back briefly after renumbering, so
				// observers see the Delete event with the component's former slot. The slot is
				// then set to -1.
				int slotNumber = component.SlotNumber;
				bool removed = base.RemoveComponent(component, automaticImComplete, false);
				iVPS7SEthercatConfiguration.IsFromFramework = false;
				if (removed)
				{
					iVPS7SEthercatConfiguration.UpdateEbusSlaveComponentSlotNumberForDevice(this);
					component.SlotNumber = slotNumber;
					base.UpdateObservers(component, EVPObjectAction.Delete, EventArgs.Empty);
					component.SlotNumber = -1;
				}
				result = removed;
			}
			catch (VPSystemException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new VPSystemException(this, "EtherCATEsiDevic::RemoveComponent", ex.Message, ex);
			}
			return result;
		}

		protected override void OnDispose()
		{
			// The base cleanup runs first; the ESI and EcSlave references and the filter are
			// cleared afterwards.
			base.OnDispose();
			EsiSlave = null;
			EcSlave = null;
			ComponentFilter = null;
		}

		protected override bool ExchangeData()
		{
			base.ExchangeData();
			if (EsiSlave != null)
			{
				// These are the same three keys the creator and constructor read, so a saved
				// device can find its ESI definition again.
				base.ItemData.Configurations.SetValue("EsiVendorId", "value", EsiSlave.DeviceRow.VendorRow.VendorId);
				base.ItemData.Configurations.SetValue("EsiProductCode", "value", EsiSlave.DeviceRow.ProductCode);
				base.ItemData.Configurations.SetValue("EsiRevisionNo", "value", EsiSlave.DeviceRow.RevisionNo);
			}
			return true;
		}

		/// <summary>
		/// A catalog item can be added only if an ESI definition exists for its module ident, or
		/// for its order number when it has no EcObject. Data owned by an E-bus component with an
		/// EBusSlave is refused. Everything else is accepted.
		/// </summary>
		public override bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
		{
			VPEsiCatalogItem vPEsiCatalogItem;
			if ((vPEsiCatalogItem = (data.OwnerItem as VPEsiCatalogItem)) != null)
			{
				if (vPEsiCatalogItem.EcObject != null)
					return VPEsiFileManager.Instance.GetEsiDefinitionForComponent(vPEsiCatalogItem.EcObject.ModuleIdent) != null;
				else
					return VPEsiFileManager.Instance.GetEsiDefinitionForComponent(vPEsiCatalogItem.OrderNumber) != null;
			}
			else if ((data.OwnerItem as IVPEthercatEbusComponent)?.EBusSlave != null)
			{
				return false;
			}

			return true;
		}

		public override bool CanExecuteCommand(IVPCommand command, object parameter)
		{
			// Paste is enabled only if the last slave on the E-bus chain can take the slave held
			// on the clipboard. Any exception, such as bad clipboard XML or no coupler component,
			// disables it. When no last slave is found, the base decides.
			if (command.Identifier.Name == "pasteComponent")
			{
				try
				{
					EcSlave lastEbusSlaveFromDevice = GetLastEbusSlaveFromDevice();
					if (lastEbusSlaveFromDevice != null)
					{
						EcSlave slaveDataFromClipboard = GetSlaveDataFromClipboard(lastEbusSlaveFromDevice.Device);
						return lastEbusSlaveFromDevice.CanAppendSlave3(slaveDataFromClipboard, EcSlave.SlavePort.PortName.EPortUndef);
					}
				}
				catch (Exception)
				{
					return false;
				}
			}
			return base.CanExecuteCommand(command, parameter);
		}

		public override void ExecuteCommand(IVPCommand command, object parameter)
		{
			if (command != null && command.Identifier.Name == "pasteComponent")
			{
				EcSlave lastEbusSlaveFromDevice = GetLastEbusSlaveFromDevice();
				if (lastEbusSlaveFromDevice == null)
				{
					return;
				}
				EcSlave slaveDataFromClipboard = GetSlaveDataFromClipboard(lastEbusSlaveFromDevice.Device);
				// The pasted slave is appended to the end of the chain. If a component linked to
				// that same slave object exists afterwards, observers get a MoveSlot event with
				// its slot number.
				lastEbusSlaveFromDevice.AppendSlave3(slaveDataFromClipboard, EcSlave.SlavePort.PortName.EPortUndef, false);
				IVPEthercatEbusComponent component = base.Components.OfType<IVPEthercatEbusComponent>().FirstOrDefault((IVPEthercatEbusComponent c) => c.EBusSlave == slaveDataFromClipboard);
				if (component != null)
				{
					VPComponentMovedEventArgs args = new VPComponentMovedEventArgs
					{
						NewSlotNumber = component.SlotNumber
					};
					base.UpdateObservers(component, EVPObjectAction.MoveSlot, args);
				}
			}
			else if (command != null)
			{
				base.ExecuteCommand(command, parameter);
			}
		}

		/// <summary>
		/// Walks the E-bus chain from the coupler slave. If the coupler has no E-bus port, the
		/// coupler itself is returned. If it has E-bus ports but none is an output, null is
		/// returned. Otherwise the walk follows output E-bus ports until a slave has no such port
		/// or nothing is connected. For example, coupler to A to B returns B. If nothing is
		/// connected to the coupler, the coupler is returned.
		/// </summary>
		private EcSlave GetLastEbusSlaveFromDevice()
		{
			EcSlave ecSlave = base.Components.OfType<VPEthercatSlaveExternalCouplerComponent>().Single().Slave;
			if (!ecSlave.Ports.Any((EcSlave.SlavePort item) => object.Equals(EcSlave.SlavePort.PortType.EEbus, item.Type)))
			{
				return ecSlave;
			}
			EcSlave.SlavePort slavePort = ecSlave.Ports.FirstOrDefault((EcSlave.SlavePort p) => p.IsOutput && p.Type == EcSlave.SlavePort.PortType.EEbus);
			if (slavePort == null)
			{
				return null;
			}
			EcSlave ecSlave2 = ecSlave.GetConnectedSlave(slavePort.Name);
			while (ecSlave2 != null)
			{
				slavePort = ecSlave2.Ports.FirstOrDefault((EcSlave.SlavePort p) => p.IsOutput && p.Type == EcSlave.SlavePort.PortType.EEbus);
				if (slavePort == null)
				{
					break;
				}
				EcSlave connectedSlave = ecSlave2.GetConnectedSlave(slavePort.Name);
				if (connectedSlave == null)
				{
					break;
				}
				ecSlave2 = connectedSlave;
			}
			return ecSlave2 ?? ecSlave;
		}

		private EcSlave GetSlaveDataFromClipboard(EcDevice device)
		{
			// The clipboard text is read as a serialized ConfigSlave. DTD processing is prohibited
			// and no XML resolver is set. A new slave is created on the given device and filled
			// from that configuration.
			string s = (string)VPBindingManager.Instance.Clipboard.GetContent(EVPClipboardFormat.ysComponent);
			using (StringReader textReader = new StringReader(s))
			using (XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(EcSlave.ConfigSlave));
				EcSlave.ConfigSlave config = (EcSlave.ConfigSlave)xmlSerializer.Deserialize(xmlReader);
				EcSlave ecSlave = EcSlave.CreateSlave(device, null);
				ecSlave.Deserialize(config);
				return ecSlave;
			}
		}

		protected override IVPItem DuplicateDevice(IVPIElemFieldbusMaster fieldBusMaster, string newFieldbusDeviceName, IVPItemDataObject newItemData)
		{
			// The extra steps run only when the target master is an S7S EtherCAT master element.
			IVPItem iVPItem = base.DuplicateDevice(fieldBusMaster, newFieldbusDeviceName, newItemData);
			IVPS7SEthercatMasterElement iVPS7SEthercatMasterElement;
			IVPS7SEthercatMasterElement iVPS7SEthercatMasterElement2 = iVPS7SEthercatMasterElement = (fieldBusMaster as IVPS7SEthercatMasterElement);
			if (iVPS7SEthercatMasterElement != null)
			{
				VPItem vPItem = iVPItem.SubItems.FirstOrDefault((VPItem subItem) => subItem is ICmpFieldbusSlave);
				VPEthercatSlaveElement vPEthercatSlaveElement = (vPItem != null) ? vPItem.SubItems.OfType<VPEthercatSlaveElement>().FirstOrDefault<VPEthercatSlaveElement>() : null;
				if (vPEthercatSlaveElement != null)
				{
					// If the duplicated slave element has no slot-module pairs, every bus
					// component except the slave component is appended to it. The configuration is
					// synchronized with the element afterwards.
					if (!vPEthercatSlaveElement.EcSlave.MdpData.SlotModulePairs.Any<EcSlaveCfgMdp.SlotModule>())
					{
						iVPItem.SubItems.Where((VPItem cmp) => cmp is IVPBusComponent && !(cmp is ICmpFieldbusSlave)).ForEach(new Action<VPItem>(vPEthercatSlaveElement.AppendComponent));
					}
					iVPS7SEthercatMasterElement2.S7SEthercatConfiguration.SynchronizeSlaveModel(vPEthercatSlaveElement);
				}
				// Variables are generated for each IO component of the copy except the fieldbus
				// slave component, including when no slave element was found.
				iVPItem.SubItems.OfType<ICmpIo>().Where((ICmpIo item) => !(item is ICmpFieldbusSlave)).ForEach(delegate (ICmpIo componentIo)
				{
					iVPS7SEthercatMasterElement2.S7SEthercatConfiguration.GenerateVariablesForComponent(componentIo, componentIo.ElemVariables.VariablesConfiguration);
				});
			}
			return iVPItem;
		}
	}
}
