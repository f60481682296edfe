/*
 * Mirrors a slave's process variables as a read-only list of EcSlaveCfgVariables.Variable items.
 * Callers can read, write, force, release and watch each one in the master's process image. Read
 * fills the list from the master unit's GetProcessVariables for the slave address. The other
 * methods locate a variable by its negated IsInput flag, its bit offset and, where data moves, its
 * bit size. Value changes are read-modify-write: the current bits are fetched, patched through
 * EcTypeConverter, then written back or forced.
 */
using EcEniEngine;
using EcResources;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EcCore
{
	public class EcSlaveDiagVariables
	{
		private readonly EcSlave _slave;

		public EcSlave Slave
		{
			get
			{
				return this._slave;
			}
		}

		public ReadOnlyCollection<EcSlaveCfgVariables.Variable> Variables
		{
			get;
			set;
		}

		private EcSlaveDiagVariables(EcSlave slave)
		{
			this._slave = slave;
			this.Variables = new List<EcSlaveCfgVariables.Variable>().AsReadOnly();
		}

		/// <summary>
		/// Builds a throwaway instance, reads once and returns only the list. The result of Read is
		/// ignored, so a failed read returns an empty collection.
		/// </summary>
		public static ReadOnlyCollection<EcSlaveCfgVariables.Variable> CreateVariables(EcSlave slave)
		{
			if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveDiagVariables: slave is null!"))
			{
				return null;
			}
			EcSlaveDiagVariables ecSlaveDiagVariables = new EcSlaveDiagVariables(slave);
			ecSlaveDiagVariables.Read();
			return ecSlaveDiagVariables.Variables;
		}

		public static EcSlaveDiagVariables Create(EcSlave slave)
		{
			if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveDiagVariables: slave is null!"))
			{
				return null;
			}
			return new EcSlaveDiagVariables(slave);
		}

		public bool Read()
		{
			List<EcSlaveCfgVariables.Variable> list = new List<EcSlaveCfgVariables.Variable>();
			EcMasterUnit.ProcessVariable[] variables;
			// Returns false and leaves Variables as it was when there is no master unit or the
			// variable query fails.
			if (this._slave.Device.MasterUnit == null || !this._slave.Device.MasterUnit.GetProcessVariables((ushort)this._slave.Address, out variables))
			{
				return false;
			}
			if (variables != null && variables.Length != 0)
			{
				EcMasterUnit.ProcessVariable[] array = variables;
				foreach (EcMasterUnit.ProcessVariable processVariable in array)
				{
					// Null entries are skipped, so the list can be shorter than the array.
					if (processVariable != null)
					{
						// Each item points back at this instance, and CustomName starts out equal
						// to the name reported by the master.
						EcSlaveCfgVariables.Variable item = new EcSlaveCfgVariables.Variable(this)
						{
							Name = processVariable.Name,
							CustomName = processVariable.Name,
							Offset = (uint)processVariable.BitOffs,
							Size = (uint)processVariable.BitSize,
							DataType = EcEniCoeOdDataTypeHelper.GetName(processVariable.DataType, 0),
							IsInput = processVariable.IsInputData,
							PdoIndex = processVariable.PdoIndex,
							PdoEntryIndex = processVariable.PdoEntryIndex,
							PdoEntrySubIndex = processVariable.PdoEntrySubIndex,
							IsForced = processVariable.IsForced,
							IsInWatchlist = processVariable.IsInWatchlist
						};
						list.Add(item);
					}
				}
			}
			this.Variables = list.AsReadOnly();
			return true;
		}

		public object ReadValue(EcSlaveCfgVariables.Variable variable)
		{
			byte[] dstData;
			// Only Size bits starting at Offset are fetched, so the converter reads from bit 0 of
			// dstData.
			if (this._slave.Device.MasterUnit.GetProcessDataBits(!variable.IsInput, variable.Offset, out dstData, variable.Size))
			{
				return EcTypeConverter.ReadItemValue(dstData, 0u, 0u, variable.Size, variable.DataType, true);
			}
			// On failure this returns the string "0", not a typed value.
			return "0";
		}

		public bool WriteValue(EcSlaveCfgVariables.Variable variable, object newObject)
		{
			string text = newObject.ToString();
			// WriteItemValue takes text, so a bool is passed as "1" or "0" rather than "True" or
			// "False".
			if (newObject is bool)
			{
				text = (((bool)newObject) ? "1" : "0");
			}
			byte[] dstData;
			// The current bits are read first so WriteItemValue patches a copy of the live value,
			// which SetProcessDataBits then stores back.
			if (this._slave.Device.MasterUnit.GetProcessDataBits(!variable.IsInput, variable.Offset, out dstData, variable.Size))
			{
				byte[] array = EcTypeConverter.WriteItemValue(dstData, 0u, 0u, variable.Size, variable.DataType, text);
				if (array != null && this._slave.Device.MasterUnit != null && this._slave.Device.MasterUnit.SetProcessDataBits(!variable.IsInput, variable.Offset, array, variable.Size))
				{
					return true;
				}
			}
			return false;
		}

		public bool ForceValue(EcSlaveCfgVariables.Variable variable, object newObject)
		{
			string text = newObject.ToString();
			if (newObject is bool)
			{
				text = (((bool)newObject) ? "1" : "0");
			}
			byte[] dstData;
			if (this._slave.Device.MasterUnit.GetProcessDataBits(!variable.IsInput, variable.Offset, out dstData, variable.Size))
			{
				byte[] array = EcTypeConverter.WriteItemValue(dstData, 0u, 0u, variable.Size, variable.DataType, text);
				if (array != null && this._slave.Device.MasterUnit != null)
				{
					// Size is narrowed to ushort for the force call: a size of 16 stays 16, but
					// larger values keep only their low 16 bits.
					ushort bsize = (ushort)variable.Size;
					if (this._slave.Device.MasterUnit.ForceProcessDataBits(this._slave.Address, !variable.IsInput, variable.Offset, bsize, array))
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool ReleaseItem(EcSlaveCfgVariables.Variable variable)
		{
			if (this._slave.Device.MasterUnit != null)
			{
				ushort bsize = (ushort)variable.Size;
				// Uses the same address, direction, offset and narrowed size as ForceValue, so it
				// addresses the region that ForceValue forced for the same variable.
				if (this._slave.Device.MasterUnit.ReleaseProcessDataBits(this._slave.Address, !variable.IsInput, variable.Offset, bsize))
				{
					return true;
				}
			}
			return false;
		}

		public bool AddVariableToWatchlist(EcSlaveCfgVariables.Variable variable)
		{
			// Watchlist entries are identified only by slave address, direction and bit offset,
			// without a size.
			if (this._slave.Device.MasterUnit != null && this._slave.Device.MasterUnit.AddVariableToWatchlist(this._slave.Address, !variable.IsInput, variable.Offset))
			{
				return true;
			}
			return false;
		}

		public bool RemoveVariableFromWatchlist(EcSlaveCfgVariables.Variable variable)
		{
			if (this._slave.Device.MasterUnit != null && this._slave.Device.MasterUnit.RemoveVariableFromWatchlist(this._slave.Address, !variable.IsInput, variable.Offset))
			{
				return true;
			}
			return false;
		}
	}
}
