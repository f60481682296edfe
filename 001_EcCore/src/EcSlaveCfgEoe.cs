/*
 * Keeps a slave's EoE configuration in editable form and moves it to and from the slave's ENI
 * data. Create builds an instance and immediately calls Read, which copies the ENI EoE settings
 * into Settings and brings InitCmds in line with the ENI init commands. Write goes the other way
 * for settings only: it stores Settings into the ENI object, has the ENI data write itself, raises
 * tab-change notifications and refreshes slave dependencies. The nested Modifier and
 * ItemListInitCmd adapt the local init-command list to EcListHelper so that merges change only the
 * local side, never the ENI list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
	public class EcSlaveCfgEoe
	{
		/// <summary>
		/// Slave whose EniSlave holds the EoE data that Read and Write exchange with.
		/// </summary>
		private readonly EcSlave _slave;
		/// <summary>
		/// Bound to the slave's EniSlave at construction; the Modifier constructor throws if that
		/// EniSlave is null, so an instance can only exist for a slave that has one.
		/// </summary>
		private readonly Modifier _modifier;

		public EoeSettings Settings { get; private set; }
		public List<InitCmd> InitCmds { get; set; }

		private EcSlaveCfgEoe(EcSlave slave)
		{
			_slave = slave;
			_modifier = new Modifier(slave, _slave.EniSlave);
			InitCmds = new List<InitCmd>();
			Settings = new EoeSettings();
		}

		/// <summary>
		/// Returns null once the assert helper reports a null slave; otherwise the returned
		/// instance is already populated by Read.
		/// </summary>
		public static EcSlaveCfgEoe Create(EcSlave slave)
		{
			if (Logger.InternalError.AssertArgument((slave != null), "EcSlaveEoe: slave is null!"))
			{
				return null;
			}
			EcSlaveCfgEoe eoe = new EcSlaveCfgEoe(slave);
			eoe.Read();
			return eoe;
		}

		/// <summary>
		/// Does nothing unless the slave has an ENI slave that supports the EoE feature, so
		/// Settings and InitCmds keep their previous contents in that case.
		/// </summary>
		public void Read()
		{
			EoeSettings eoeSettings = Settings;
			if ((_slave.EniSlave != null) && _slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EEoe))
			{
				ConvertSettings(_slave, _slave.EniSlave.EoeData.Settings, eoeSettings);

				// ItemListInitCmd wraps the InitCmds list itself, so EcListHelper.Update, driven
				// by Modifier, edits this list in place with the ENI commands as the source.
				if (InitCmds != null) // user modified list
				{
					EcListHelper.Update(_modifier, new EcEniSlaveEoe.ItemListInitCmd(_slave.EniSlave.EoeData.InitCmds), new ItemListInitCmd(InitCmds));
				}
				else  // first loading
				{
					// Builds a fresh list holding one local InitCmd per ENI init command, in ENI
					// order.
					List<InitCmd> initCmds = new List<InitCmd>();
					foreach (EcEniSlaveEoe.InitCmd currentInitCmd in _slave.EniSlave.EoeData.InitCmds)
					{
						var iCmd = new InitCmd() { Fixed = currentInitCmd.Fixed, Data = currentInitCmd.Data, Comment = currentInitCmd.Comment };
						foreach (EcEniSlaveInitCmd.ETransition t in currentInitCmd.Transition)
						{
							// The enum cast maps by underlying numeric value, so both transition
							// enums must keep matching values.
							iCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)t);
						}
						initCmds.Add(iCmd);
					}
					InitCmds = initCmds;
				}
			}
		}

		/// <summary>
		/// A passed settings object replaces Settings by reference. Only settings are written;
		/// InitCmds are not pushed to the ENI data. Returns true on every path that completes.
		/// </summary>
		public bool Write(EoeSettings eoe = null, bool skipUpdateDependencies = false)
		{
			if (eoe != null)
			{
				Settings = eoe;
			}

			// Requires the slave to have an ENI slave; any non-empty IP string must parse as an
			// address here.
			ConvertSettings(Settings, _slave.EniSlave.EoeData.Settings);

			_slave.EniSlave.EoeData.Write(_slave.EniSlave.EoeData.Settings);

			// Both the EoE tab and the init-command tab are notified before dependencies are
			// updated.
			_slave.Device.Notifier.Add(NotificationCode.EOnEoeTabChanged, null);
			_slave.Device.Notifier.Add(NotificationCode.EOnInitCmdTabChanged, null);
			_slave.UpdateSlaveDependencies(skipUpdateDependencies);
			return true;
		}

		/// <summary>
		/// True when any property compared by EcListHelper.PropertiesEquals differs between the two
		/// objects.
		/// </summary>
		public static bool SettingsChanged(EoeSettings settings1, EoeSettings settings2)
		{
			return !EcListHelper.PropertiesEquals(settings1, settings2);
		}

		/// <summary>
		/// Builds a detached settings object from any ENI slave without touching an EcSlaveCfgEoe
		/// instance; returns null once the assert on a null eniSlave fires.
		/// </summary>
		public static EoeSettings CreateSettings(EcSlave slave, EcEniSlave eniSlave)
		{
			if (Logger.InternalError.AssertArgument((eniSlave != null), "EcSlaveCfgEoe.CreateSettings(): eniSlave is null!"))
			{
				return null;
			}

			var settings = new EoeSettings();
			ConvertSettings(slave, eniSlave.EoeData.Settings, settings);

			return settings;
		}

		#region Converter

		/// <summary>
		/// Local-to-ENI direction: booleans, MAC bytes and DNS name copy across directly, while the
		/// four address strings are parsed. Writes nothing when either argument fails its null
		/// assert.
		/// </summary>
		internal static void ConvertSettings(EoeSettings settings, EcEniSlaveEoe.EoeSettings eniSettings)
		{
			if (Logger.InternalError.AssertArgument((settings != null), "EcSlaveCfgEoe.ConvertSettings(): settings is null!"))
			{
				return;
			}
			if (Logger.InternalError.AssertArgument((eniSettings != null), "EcSlaveCfgEoe.ConvertSettings(): eniSettings is null!"))
			{
				return;
			}
			eniSettings.MacAddress = settings.MacAddress;
			eniSettings.UserdefinedMacAddress = settings.UserdefinedMacAddress;
			eniSettings.TimeStampSupported = settings.TimeStampSupported;
			eniSettings.VirtualSwitchPortEnabled = settings.VirtualSwitchPortEnabled;
			eniSettings.DnsName = settings.DnsName;
			eniSettings.IpAddressAssigned = settings.IpAddressAssigned;
			eniSettings.EoESetIpRequest = settings.EoESetIpRequest;
			// An empty or null string clears the address; any other text goes through
			// IPAddress.Parse, which throws FormatException for text that is not an address, such
			// as "abc".
			eniSettings.IpAddress = String.IsNullOrEmpty(settings.IpAddress) ? null : IPAddress.Parse(settings.IpAddress);
			eniSettings.SubnetMask = String.IsNullOrEmpty(settings.SubnetMask) ? null : IPAddress.Parse(settings.SubnetMask);
			eniSettings.DefaultGateway = String.IsNullOrEmpty(settings.DefaultGateway) ? null : IPAddress.Parse(settings.DefaultGateway);
			eniSettings.DnsServerIpAddress = String.IsNullOrEmpty(settings.DnsServerIpAddress) ? null : IPAddress.Parse(settings.DnsServerIpAddress);
		}

		/// <summary>
		/// ENI-to-local direction, the reverse of the overload above.
		/// </summary>
		internal static void ConvertSettings(EcSlave slave, EcEniSlaveEoe.EoeSettings settings, EoeSettings eoe)
		{
			if (Logger.InternalError.AssertArgument((settings != null), "EcSlaveCfgEoe.ConvertSettings(): settings is null!"))
			{
				return;
			}
			if (Logger.InternalError.AssertArgument((eoe != null), "EcSlaveCfgEoe.ConvertSettings(): eoe is null!"))
			{
				return;
			}
			eoe.MacAddress = settings.MacAddress;
			eoe.UserdefinedMacAddress = settings.UserdefinedMacAddress;
			eoe.TimeStampSupported = settings.TimeStampSupported;
			eoe.VirtualSwitchPortEnabled = settings.VirtualSwitchPortEnabled;
			eoe.DnsName = settings.DnsName;
			eoe.IpAddressAssigned = settings.IpAddressAssigned;
			eoe.EoESetIpRequest = settings.EoESetIpRequest;
			// A missing ENI address becomes "" rather than null, so a round trip through the other
			// overload gives null again.
			eoe.IpAddress = settings.IpAddress != null ? settings.IpAddress.ToString() : "";
			eoe.SubnetMask = settings.SubnetMask != null ? settings.SubnetMask.ToString() : "";
			eoe.DefaultGateway = settings.DefaultGateway != null ? settings.DefaultGateway.ToString() : "";
			eoe.DnsServerIpAddress = settings.DnsServerIpAddress != null ? settings.DnsServerIpAddress.ToString() : "";

			// Only for a MAC that is not user-defined is EcEoEHelper.GenerateDefaultMacAddress
			// called with the slave's address and the MacAddress array; this is the only use of
			// slave, which must then be non-null.
			if (eoe.UserdefinedMacAddress == false)
			{
				EcEoEHelper.GenerateDefaultMacAddress(slave.Address, eoe.MacAddress);
			}
		}

		#endregion

		#region Helper

		/// <summary>
		/// Adapts a local init-command list to EcListHelper.IItemList. It holds the given list by
		/// reference, so every change made through it lands in the caller's list.
		/// </summary>
		public class ItemListInitCmd : EcListHelper.IItemList
		{
			private readonly List<InitCmd> _list;

			/// <summary>
			/// Throws ArgumentNullException when the list assert fires instead of building an
			/// adapter around nothing.
			/// </summary>
			public ItemListInitCmd(List<InitCmd> list)
			{
				if (Logger.InternalError.AssertListArgument(list, "EcSlaveCfgEoe.ItemListInitCmd: list is null!"))
				{
					throw new ArgumentNullException("list");
				}
				_list = list;
			}

			public EcListHelper.IItem Get(int idx)
			{
				return _list[idx];
			}

			public int Size()
			{
				return _list.Count;
			}

			public void Clear()
			{
				_list.Clear();
			}

			public void Add(InitCmd initCmd)
			{
				_list.Add(initCmd);
			}

			public void AddRange(IEnumerable<InitCmd> initCmd)
			{
				_list.AddRange(initCmd);
			}

			public void Remove(InitCmd initCmd)
			{
				_list.Remove(initCmd);
			}
		}

		/// <summary>
		/// Merge policy for EcListHelper.Update between the ENI init-command list and the local
		/// one. A hook returns false, refusing the change, when the target would be an ENI item or
		/// list, and true only after it has changed the local side.
		/// </summary>
		public class Modifier : EcListHelper.IItemListModifier
		{
			private readonly EcSlave _slave;
			private readonly EcEniSlave _eniSlave;

			public Modifier(EcSlave slave, EcEniSlave eniSlave)
			{
				if (Logger.InternalError.AssertArgument((slave != null), "EcSlaveCfgEoe.Modifier: slave is null!"))
				{
					throw new ArgumentNullException("slave");
				}
				if (Logger.InternalError.AssertArgument((eniSlave != null), "EcSlaveCfgEoe.Modifier: eniSlave is null!"))
				{
					throw new ArgumentNullException("eniSlave");
				}

				_slave = slave;
				_eniSlave = eniSlave;
			}

			public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
			{
				// A local InitCmd is never added, which keeps local commands from flowing into the
				// ENI list.
				if (item is InitCmd)
				{
					return false;
				}

				// An ENI command is converted into a new local InitCmd with copied transitions and
				// appended to the local list.
				if (items is ItemListInitCmd && item is EcEniSlaveEoe.InitCmd)
				{
					var cInitCmds = items as ItemListInitCmd;
					var iCmd = item as EcEniSlaveEoe.InitCmd;
					var cInitCmd = new InitCmd() { Fixed = iCmd.Fixed, Data = iCmd.Data, Comment = iCmd.Comment };
					foreach (EcEniSlaveInitCmd.ETransition t in iCmd.Transition)
					{
						cInitCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)t);
					}
					cInitCmds.Add(cInitCmd);
					return true;
				}

				return false;
			}

			public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
			{
				// Edits from a local command onto an ENI command are refused.
				if (src is InitCmd && dst is EcEniSlaveEoe.InitCmd)
				{
					return false;
				}

				if (src is EcEniSlaveEoe.InitCmd && dst is InitCmd)
				{
					var iCmd = src as EcEniSlaveEoe.InitCmd;
					var cInitCmd = dst as InitCmd;
					cInitCmd.Fixed = iCmd.Fixed;
					cInitCmd.Comment = iCmd.Comment;
					cInitCmd.Data = iCmd.Data;
					cInitCmd.Comment = iCmd.Comment;
					// Transitions are cleared before copying so the local command ends with
					// exactly the ENI transitions, not a union.
					cInitCmd.Transition.Clear();
					foreach (EcEniSlaveInitCmd.ETransition t in iCmd.Transition)
					{
						cInitCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)t);
					}
					return true;
				}

				return false;
			}

			public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
			{
				// ENI items are never removed.
				if (items is EcEniSlaveEoe.ItemListInitCmd && item is EcEniSlaveEoe.InitCmd)
				{
					return false;
				}

				if (items is ItemListInitCmd && item is InitCmd)
				{
					var cInitCmds = items as ItemListInitCmd;
					var cInitCmd = item as InitCmd;
					cInitCmds.Remove(cInitCmd);
					return true;
				}
				return false;
			}

			public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
			{
				return EcListHelper.PropertiesEquals(src, dst);
			}

			/// <summary>
			/// Replacing the contents of an ENI list is refused; a local list is cleared and
			/// refilled, in order, with src cast to InitCmd.
			/// </summary>
			public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
			{
				if (dst is EcEniSlaveEoe.ItemListInitCmd) // do not update eni items!
				{
					return false;
				}

				if (dst is ItemListInitCmd)
				{
					var cInitCmds = dst as ItemListInitCmd;
					cInitCmds.Clear();
					cInitCmds.AddRange(src.Select(initCmd => initCmd as InitCmd));
					return true;
				}
				return false;
			}
		}

		#endregion

		#region InitCmd

		/// <summary>
		/// EoE init command serialised under the XML type name EoeInitCmd; Fixed is carried over
		/// from the ENI command.
		/// </summary>
		[XmlType("EoeInitCmd")]
		public class InitCmd : EcSlaveCfgInitCmd
		{
			public bool Fixed { get; set; }

			#region Helper

			/// <summary>
			/// List text is the comment when one is set; otherwise the base class text is used.
			/// </summary>
			public override string ToListItem()
			{
				if (!String.IsNullOrEmpty(Comment))
					return Comment;
				return base.ToListItem();
			}

			/// <summary>
			/// Folds Fixed into the base hash through a string: a base hash of 42 with Fixed true
			/// gives "42True", whose string hash is returned.
			/// </summary>
			public override int ToHashItem()
			{
				var strHashItem = "" +
					base.ToHashItem() +
					Fixed;
				return strHashItem.GetHashCode();
			}

			#endregion
		}

		#endregion

		#region Settings

		/// <summary>
		/// Editable EoE settings; addresses are kept as text, with "" meaning no address, and
		/// become IPAddress values only when written to the ENI data.
		/// </summary>
		public class EoeSettings
		{
			// EsiMailboxSettingsEoe
			public bool IpAddressAssigned { get; set; }
			public bool VirtualMacAddressAssigned { get; set; }
			public bool TimeStampSupported { get; set; }
			public bool VirtualSwitchPortEnabled { get; set; }

			// EsiEoeSettings
			public bool EoESetIpRequest { get; set; }
			public bool UserdefinedMacAddress { get; set; }
			public byte[] MacAddress { get; set; }
			public string IpAddress { get; set; }
			public string SubnetMask { get; set; }
			public string DefaultGateway { get; set; }
			public string DnsServerIpAddress { get; set; }
			public string DnsName { get; set; }
		}

		#endregion
	}
}
