/*
 * Builds an XML record of the communication connections of the project's CPU devices and stores it
 * as a configuration value on a target item. Generate walks each CPU device and picks that
 * device's connections from the connection manager. It maps each connection to a VPConnectionXml
 * with local and partner settings, using GetInterfaceName, IsUnspecifiedConnection and
 * GetImageDataForConnection as helpers. It then serializes the accumulated
 * VPDeviceCommunicationXml tree. The serialization classes below map that tree to
 * deviceCommunication, device, objectData and connections elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;

namespace Pelnolia.VPSystem.VPObjects.VPDocument.HwConfig
{
	public class VPCommunicationDocumentation
	{
		#region Private members
		private readonly IVPProject _project;
		/// <summary>
		/// Devices are appended to this instance on every call to Generate, and nothing in this
		/// class clears it, so the serialized output holds everything added since construction.
		/// </summary>
		private readonly VPDeviceCommunicationXml _printData = new VPDeviceCommunicationXml();
		#endregion

		public VPCommunicationDocumentation(IVPProject project)
		{
			this._project = project;
		}

		/// <summary>
		/// Generates the documentation from the current configuration by writing the xml relevant data to the 
		/// <paramref name="targetItem"/> repository.
		/// </summary>
		/// <param name="targetItem">The target item on which the connection documentation will be saved.</param>
		/// <returns></returns>
		public bool Generate(IVPItemDataObject targetItem)
		{
			var connectionManager = _project.ConnectionManager;

			foreach (var plcDevice in _project.CpuDevices)
			{
				var device = new VPDeviceCommunicationDeviceXml
				{
					ObjectData = new VPDeviceCommunicationDeviceObjectDataXml
					{
						Name = plcDevice.Name,
						OrderNumber = plcDevice.CpuComponents.First().ModulOrderInfo
					}
				};

				foreach (var deviceConnection in connectionManager.AllConnections.Where(c => c.Device == plcDevice))
				{
					// Skips a connection whose name already appears as the partner name of a
					// connection collected for this device.
					if (device.Connections.Any(c => c.PartnerSettings.Name == deviceConnection.Name))
						continue;

					// For unspecified partners the remote node's Device is never read: the node's
					// own name fills PartnerDevice and EndPoint, and PartnerId and
					// PartnerOrderNumber stay empty.
					bool unspec = IsUnspecifiedConnection(deviceConnection.RemoteNode);

					var localPort = string.Empty;
					var remotePort = string.Empty;

					if (deviceConnection.Type == EVPConnectionType.Tcp)
					{
						localPort = ((IVPTcpConnectionNode)deviceConnection).Port.ToString();
						remotePort =
							((IVPTcpConnectionNode)deviceConnection.RemoteNode).Port.ToString();
					}

					// Ids print as uppercase hex, TSAP bytes as two-digit hex joined by dots
					// (bytes 0x10, 0x02 give "10.02"), and CP start addresses as four hex digits
					// (256 gives "0100"); the rack is always "0".
					var connection = new VPConnectionXml
					{
						Name = deviceConnection.Name,
						LocaleId = $"{deviceConnection.Id:X}",
						IsActive = deviceConnection.IsActive,
						PartnerDevice = unspec ? deviceConnection.RemoteNode.Name : deviceConnection.RemoteNode.Device.Name,
						PartnerId = unspec ? string.Empty : $"{deviceConnection.RemoteNode.Id:X}",
						Type = $"{deviceConnection.Type}",
						PartnerOrderNumber = unspec
							? string.Empty
							: deviceConnection.RemoteNode.Device.CpuComponents.First().ModulOrderInfo,
						LocalSettings = new VPSettingsXml
						{
							Address =
								!string.IsNullOrEmpty(localPort) ? deviceConnection.Address + ":" + localPort : deviceConnection.Address,
							Name = deviceConnection.Name,
							EndPoint = deviceConnection.Device.Name,
							Interface = GetInterfaceName(deviceConnection),
							Tsap = string.Join(".", deviceConnection.AccessPoint.Select(item => $"{item:X2}")),
							S7LoadAddress = $"{deviceConnection.CpStartAddress:X4}",
							InterfaceRack = "0",
							InterfaceSlot = $"{deviceConnection.CpSlotNumber}"
						},
						PartnerSettings = new VPSettingsXml
						{
							Address =
								!string.IsNullOrEmpty(remotePort) ? deviceConnection.RemoteNode.Address + ":" + remotePort : deviceConnection.RemoteNode.Address,
							Name = deviceConnection.RemoteNode.Name,
							Tsap = string.Join(".", deviceConnection.RemoteNode.AccessPoint.Select(item => $"{item:X2}")),
							EndPoint = unspec ? deviceConnection.RemoteNode.Name : deviceConnection.RemoteNode.Device.Name,
							Interface = GetInterfaceName(deviceConnection.RemoteNode),
							S7LoadAddress = deviceConnection.Type != EVPConnectionType.ModBusTcpMasterClient
								? $"{deviceConnection.RemoteNode.CpStartAddress:X4}"
								: string.Empty,
							InterfaceRack = "0",
							InterfaceSlot = $"{deviceConnection.RemoteNode.CpSlotNumber}"
						}
					};
					// Each connection gets exactly one image entry at index 0.
					connection.Image.Entries.Add(new VPImageEntry
					{
						Index = 0,
						ImageData = GetImageDataForConnection(deviceConnection)
					});

					device.Connections.Add(connection);
				}

				_printData.Devices.Add(device);
			}

			// The whole tree is serialized to a string and written to the "x_value" field of the
			// "CONNECTIONS_DOCUMENTATION" configuration; the method returns true whenever no
			// exception escapes.
			using (StringWriter sww = new StringWriter())
			{
				XmlSerializer xsVal = new XmlSerializer(typeof(VPDeviceCommunicationXml));
				xsVal.Serialize(sww, _printData);
				targetItem.Configurations.SetValue("CONNECTIONS_DOCUMENTATION", "x_value", sww.ToString());
			}
			return true;
		}

		private string GetInterfaceName(IVPConnectionNode connectionNode)
		{
			// These are the same four connection types that IsUnspecifiedConnection checks; for
			// them the node's own name serves as the interface name.
			if (connectionNode.Type == EVPConnectionType.Dnp3TcpMasterServerPassive
				|| connectionNode.Type == EVPConnectionType.ValueItemThroughConnection
				|| connectionNode.Type == EVPConnectionType.ModBusTcpClientSlave
				|| connectionNode.Type == EVPConnectionType.SrTcpMasterIedServer)
			{
				return connectionNode.Name;
			}

			var plcDevice = connectionNode.Device;

			// A bus component whose input start address equals the node's CP start address wins;
			// its first Ethernet CP element that is networked with PG/OP or not PG/OP-only
			// supplies the caption, and First throws if no such element exists.
			var busComponent =
				plcDevice.Components.OfType<IVPBusComponent>()
					.FirstOrDefault(c => c.InputStartAddress == connectionNode.CpStartAddress);
			if (busComponent != null)
			{
				var cpModule = busComponent.Elements.OfType<IVPElementCpEthernet>().First(e => e.NetWithPgOp || !e.ForPgOpOnly);
				return cpModule.InterfaceCaption;
			}

			// Otherwise, the code first searches the first CPU component's fieldbus master
			// elements that have a connection configuration, then falls back to PN-via-PG/OP
			// master elements across all components, matching on the V-bus input address.
			var onBoardField = plcDevice.CpuComponents.First().Elements
					.OfType<IVPIElemFieldbusMaster>().Where(e => e.FieldbusConfiguration is IVPConnectionConfiguration)
					.Cast<IVPElementCp>().FirstOrDefault(e => e.OnBoardValues.VBusInputAdress == connectionNode.CpStartAddress);

			if (onBoardField == null)
			{
				onBoardField = plcDevice.Components.SelectMany(cmp=> cmp.Elements).OfType<IVPPnViaPgOpMasterElement>().Cast<IVPElementCp>()
					.FirstOrDefault(e => e.OnBoardValues.VBusInputAdress == connectionNode.CpStartAddress);
			}
			var iFaceDesignation = onBoardField?.OnBoardValues.InterfaceDesignation;

			// Without a designation, "X" plus the child slot is used, so slot 2 with tree caption
			// "PN-IO" yields "X2: PN-IO"; if no element matched at all the result is "X: ".
			if (string.IsNullOrEmpty(iFaceDesignation))
			{
				iFaceDesignation = $"X{onBoardField?.OnBoardValues.VBusChildSlot}";
			}

			return iFaceDesignation + ": " + onBoardField?.ItemUI.ItemTree.TreeCaption;
		}

		/// <summary>
		/// Gets the image data for connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns>
		/// The image data as a base64 string (png format).
		/// </returns>
		private string GetImageDataForConnection(IVPConnectionNode connection)
		{
			// The handler is invoked synchronously on the WPF application dispatcher, so the
			// calling thread blocks until the image bytes are returned and Base64-encoded.
			return System.Windows.Application.Current.Dispatcher.Invoke<string>(() =>
			{
				var ba = VPDynamicEventManager.Instance.InvokeHandler<byte[]>(
					VPBindingManager.Instance,
					@"{3AB446E1-5B31-4130-A557-C3DCEF0E4942}",
					new object[] { connection });

				return Convert.ToBase64String(ba);
			});
		}

		private bool IsUnspecifiedConnection(IVPConnectionNode node)
		{
			return node.Type == EVPConnectionType.Dnp3TcpMasterServerPassive 
					|| node.Type == EVPConnectionType.ValueItemThroughConnection 
					|| node.Type == EVPConnectionType.ModBusTcpClientSlave
					|| node.Type == EVPConnectionType.SrTcpMasterIedServer;
		}
	}

	/// <summary>
	/// Devices are serialized as repeated "device" elements directly under the
	/// "deviceCommunication" root, without a wrapping list element.
	/// </summary>
	[XmlRoot(ElementName = VPDeviceCommunicationXml.XmlTagDeviceCommunication)]
	public class VPDeviceCommunicationXml
	{
		internal const string XmlTagDeviceCommunication = "deviceCommunication";

		public VPDeviceCommunicationXml()
		{
			this.Devices = new List<VPDeviceCommunicationDeviceXml>();
		}

		[XmlElement(VPDeviceCommunicationDeviceXml.XmlTagDeviceCommunicationDevice)]
		public List<VPDeviceCommunicationDeviceXml> Devices { get; set; }
	}

	public class VPDeviceCommunicationDeviceXml
	{
		internal const string XmlTagDeviceCommunicationDevice = "device";

		private const string XmlTagConnections = "connections";

		public VPDeviceCommunicationDeviceXml()
		{
			this.Connections = new List<VPConnectionXml>();
		}

		[XmlElement(VPDeviceCommunicationDeviceObjectDataXml.XmlTagObjectData)]
		public VPDeviceCommunicationDeviceObjectDataXml ObjectData { get; set; }

		/// <summary>
		/// Unlike Devices, connections are wrapped in a "connections" element, with each item named
		/// by VPConnectionXml.XmlTagConnection.
		/// </summary>
		[XmlArray(XmlTagConnections)]
		[XmlArrayItem(VPConnectionXml.XmlTagConnection)]
		public List<VPConnectionXml> Connections { get; set; }
	}

	public class VPDeviceCommunicationDeviceObjectDataXml
	{
		internal const string XmlTagObjectData = "objectData";

		private const string XmlAttributeName = "name";
		private const string XmlAttributeOrder = "orderNumber";

		/// <summary>
		/// Name and order number are written as attributes of the objectData element, not as child
		/// elements.
		/// </summary>
		[XmlAttribute(XmlAttributeName)]
		public string Name { get; set; }

		[XmlAttribute(XmlAttributeOrder)]
		public string OrderNumber { get; set; }
	}
}
