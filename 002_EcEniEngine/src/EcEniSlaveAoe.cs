/*
 * Manages the AoE mailbox part of one slave's configuration. Read fills the editable InitCmds view
 * and Settings from the slave's dependency data. The add, edit, move and remove methods change the
 * slave's information data instead, and each successful change calls Device.UpdateDependencies().
 * InitCmd.InfoCommand links each view item to the information object it came from, and edit, move
 * and remove find their target through that link.
 */
namespace EcEniEngine
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Xml.Schema;

	using EcResources;
	using EcResources.Logger;


	public class EcEniSlaveAoe
	{
		/// <summary>
		/// Adapts the read-only command collection to EcListHelper.IItemList; Get passes idx
		/// straight to the collection, so an index outside 0..Size()-1 throws.
		/// </summary>
		public class ItemListInitCmd : EcListHelper.IItemList
		{
			private readonly ReadOnlyCollection<InitCmd> _list;

			public ItemListInitCmd(ReadOnlyCollection<InitCmd> list)
			{
				if (InternalError.AssertListArgument(list, "EcEniSlaveAoe.ItemListInitCmd: list is null!")) {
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
		}

		public class InitCmd : EcEniSlaveInitCmd
		{
			public bool Fixed { get; set; }

			public object InfoCommand { get; set; }

			/// <summary>
			/// A non-empty Comment becomes the list text; a null or empty one falls back to the
			/// base text.
			/// </summary>
			public override string ToListItem()
			{
				if (!string.IsNullOrEmpty(Comment)) {
					return Comment;
				}

				return base.ToListItem();
			}

			public override int ToHashItem()
			{
				// Appending Fixed to the base hash text lets two commands that differ only in
				// Fixed hash differently.
				return (string.Empty +
					base.ToHashItem() +
					Fixed.ToString()).GetHashCode();
			}
		}

		public class AoeSettings
		{
			public byte[] NetId { get; set; }
			public bool UserdefinedNetId { get; set; }
		}

		private readonly EcEniSlave _slave;
		public AoeSettings Settings { get; private set; }
		public ReadOnlyCollection<InitCmd> InitCmds { get; set; }

		private EcEniSlaveAoe(EcEniSlave slave)
		{
			_slave = slave;
			var initCmds = new List<InitCmd>();
			// Starts empty so InitCmds is never null before Read, and stays empty if the
			// dependency data has no AoE init commands.
			InitCmds = initCmds.AsReadOnly();
			Settings = new AoeSettings();
		}

		public static EcEniSlaveAoe Create(EcEniSlave slave)
		{
			if (InternalError.AssertArgument(slave != null, "EcSlaveAoe: slave is null!")) {
				return null;
			}

			var slaveAoe = new EcEniSlaveAoe(slave);
			var mb = slave.SlaveConfig.Information.Mailbox;
			// Without a mailbox or AoE section the object is still returned, but the slave does
			// not get the EAoe feature.
			if (mb == null) {
				return slaveAoe;
			}
			if (mb.AoE == null) {
				return slaveAoe;
			}

			// It is an AoE slave - remember this in the list of features for later use
			slave.Features.Add(EcEniSlave.EFeature.EAoe);

			return slaveAoe;
		}

		public void Read()
		{
			if (_slave.SlaveConfig.Dependency.Mailbox.AoE.AoEInitCommands != null) {
				var initCmds = new List<InitCmd>();
				var initCmdDeps = _slave.SlaveConfig.Dependency.Mailbox.AoE.AoEInitCommands;
				foreach (EcDependencyAoEInitCommand initCmdDep in initCmdDeps) {
					// Dependency entries without Information are skipped, so InitCmds can be
					// shorter than the dependency list.
					if (initCmdDep.Information != null) {
						var initCmdInfo = initCmdDep.Information;
						var initCmd = new InitCmd {
							Data = initCmdInfo.Data,
							Comment = initCmdInfo.Comment,
							Fixed = initCmdInfo.Fixed,
							InfoCommand = initCmdInfo
						};
						foreach (var transition in initCmdInfo.Transition) {
							// Transitions are converted between the two enum types by numeric
							// value.
							initCmd.Transition.Add((EcEniSlaveInitCmd.ETransition) transition);
						}
						initCmds.Add(initCmd);
					}
				}
				InitCmds = initCmds.AsReadOnly();
			}

			Settings.NetId = _slave.SlaveConfig.Dependency.Mailbox.AoE.NetId;
			Settings.UserdefinedNetId = _slave.SlaveConfig.Dependency.Mailbox.AoE.UserdefinedNetId;
			// When the net ID is not user-defined, any stored value is replaced by one generated
			// from the slave's physical address.
			if(!Settings.UserdefinedNetId) {
				Settings.NetId = EcAoEHelper.GenerateDefaultNetId(_slave.SlaveConfig.Information.Configuration.Settings.PhysAddr);
			}
		}

		public bool Write(AoeSettings aoe)
		{
			// A net ID that is not user-defined is stored as null, because Read generates it
			// again.
			_slave.SlaveConfig.Dependency.Mailbox.AoE.NetId = aoe.UserdefinedNetId ? aoe.NetId : null;
			_slave.SlaveConfig.Dependency.Mailbox.AoE.UserdefinedNetId = aoe.UserdefinedNetId;

			_slave.Device.UpdateDependencies();

			return true;
		}

		public bool AddInitCmd(InitCmd initCmd)
		{
			// Appends at the end of the information list; if that list is absent, nothing changes
			// and false is returned.
			var initCmds = _slave.SlaveConfig.Information.Mailbox.AoE.AoEInitCommands;
			if (initCmds == null) {
				return false;
			}

			var addInitCmd = new EcInfoAoEInitCommand();
			addInitCmd.Fixed = initCmd.Fixed;
			addInitCmd.Data = initCmd.Data;
			addInitCmd.Comment = initCmd.Comment;
			foreach (var transition in initCmd.Transition) {
				addInitCmd.Transition.Add((EcTransitionType)transition);
			}

			initCmds.Add(addInitCmd);

			_slave.Device.UpdateDependencies();

			return true;
		}

		public bool EditInitCmd(InitCmd initCmd)
		{
			var editInitCmd = initCmd.InfoCommand as EcInfoAoEInitCommand;
			if (editInitCmd == null) {
				return false;
			}

			editInitCmd.Fixed = initCmd.Fixed;
			editInitCmd.Comment = initCmd.Comment;
			editInitCmd.Data = initCmd.Data;
			// Clearing first keeps transitions the user removed from surviving the edit.
			editInitCmd.Transition.Clear();
			foreach (var transition in initCmd.Transition) {
				editInitCmd.Transition.Add((EcTransitionType)transition);
			}

			_slave.Device.UpdateDependencies();

			return true;
		}

		public bool CanMoveInitCmd(InitCmd initCmd, int step)
		{
			var initCmds = _slave.SlaveConfig.Information.Mailbox.AoE.AoEInitCommands;
			if (initCmds == null) {
				return false;
			}
			if (initCmd.InfoCommand == null) {
				return false;
			}
			var moveInitCmd = initCmd.InfoCommand as EcInfoAoEInitCommand;
			if (moveInitCmd == null) {
				return false;
			}
			var idx = initCmds.IndexOf(moveInitCmd);
			if (idx == -1) {
				return false;
			}

			// Example: idx 2 and step -1 give target 1, which must exist and not be Fixed. Only
			// the target's Fixed flag is checked, not the moved command's.
			return idx + step >= 0 && idx + step < initCmds.Count && !initCmds[idx + step].Fixed;
		}

		public bool MoveInitCmd(InitCmd initCmd, int step)
		{
			var initCmds = _slave.SlaveConfig.Information.Mailbox.AoE.AoEInitCommands;
			if (initCmds == null) {
				return false;
			}
			if (initCmd.InfoCommand == null) {
				return false;
			}
			var moveInitCmd = initCmd.InfoCommand as EcInfoAoEInitCommand;
			if (moveInitCmd == null) {
				return false;
			}
			var idx = initCmds.IndexOf(moveInitCmd);
			if (idx == -1) {
				return false;
			}
			// The swap relies on CanMoveInitCmd having approved step; a target index outside the
			// list throws.
			var tmp = initCmds[idx];
			initCmds[idx] = initCmds[idx + step];
			initCmds[idx + step] = tmp;

			_slave.Device.UpdateDependencies();

			return true;
		}

		public bool RemoveInitCmd(InitCmd initCmd)
		{
			var rmInitCmd = initCmd.InfoCommand as EcInfoAoEInitCommand;
			if (rmInitCmd == null) {
				return false;
			}

			// Removal matches by reference; when the object is not found, false is returned and
			// dependencies are not updated.
			if (_slave.SlaveConfig.Information.Mailbox.AoE.AoEInitCommands.Remove(rmInitCmd)) {
				_slave.Device.UpdateDependencies();
				return true;
			} 

			return false;
		}

		public bool IsGeneratedOnlyInitCmd(InitCmd initCmd)
		{
			var initCmds = _slave.SlaveConfig.Information.Mailbox.AoE.AoEInitCommands;
			if (initCmds == null) {
				return false;
			}

			// Returns true when no information command has the same Comment and Fixed; Data and
			// transitions are not compared.
			return !initCmds.Any(i => {
							return i.Comment == initCmd.Comment &&
								i.Fixed == initCmd.Fixed;
						});
		}
	}
}
