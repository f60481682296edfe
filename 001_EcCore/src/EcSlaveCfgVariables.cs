using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
	/// <summary>This class represents the variables collection of an EtherCAT slave. The collection contains
	/// all variables mapped by the slaves PDOs. The collection is 'uni-dimensional'.</summary>
	public class EcSlaveCfgVariables
	{
		/// <summary>The associated EtherCAT slave.</summary>
		private readonly EcSlave _slave;
		/// <summary>Modifier for the variable list.</summary>
		private readonly Modifier _modifier;

		// alias list
		/// <summary>Property Modifier Variable Alias List. </summary>
		private readonly ModifierAliasList _modifierAliasList;

		// properties
		/// <summary>The associated EtherCAT slave.</summary>
		public EcSlave Slave
		{
			get { return _slave; }
		}

		/// <summary>The variable collection. Without element, if the
		/// slave does not support cyclic data in his standard configuration.</summary>
		public ReadOnlyCollection<Variable> Variables { get; protected set; }

		/// <summary>The process data variables list used for new process image generation.</summary>
		public List<ConfigVariable> ConfigVariables { get; set; }

		/// <summary>The process data variables alias list used for new process image generation.</summary>
		public List<ConfigAliasVariable> ConfigAliasList { get; protected set; }

		// ctor/dtor
		/// <summary>Initializes a new instance of the <see cref="EcSlaveCfgVariables"/> class.</summary>
		/// <param name="slave">The EtherCAT slave.</param>
		private EcSlaveCfgVariables(EcSlave slave)
		{
			_slave = slave;
			_modifier = new Modifier(slave, _slave.EniSlave);
			_modifierAliasList = new ModifierAliasList(slave, _slave.EniSlave);

			// This starts as an empty read-only list so callers never see null before Read.
			Variables = new List<Variable>().AsReadOnly();

			ConfigVariables = new List<ConfigVariable>();
			ConfigAliasList = new List<ConfigAliasVariable>();
		}

		/// <summary>Factory function.</summary>
		/// <param name="slave">The EtherCAT slave.</param>
		/// <returns>New instance or NULL in case of error.</returns>
		public static EcSlaveCfgVariables Create(EcSlave slave)
		{
			// internal error
			if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgVariables: slave is null!")) 
				return null;

			// create new instance
			var instance = new EcSlaveCfgVariables(slave);

			// finally
			return instance;
		}

		// interface
		/// <summary>Reads the variable list configuration out of slaves eni.</summary>
		/// <returns>True if successful, false otherwise.</returns>
		public bool Read()
		{
			var variables = new List<Variable>();

			// check preconditions
			if (_slave.EniSlave == null)
				return true;

			// extract data from eni
			foreach (var cfgVariable in _slave.EniSlave.VariablesData.Variables)
			{
				// convert readonly variable(EcEniSlaveVariables.Variable) to UI variable(EcSlaveCfgVariables.Variable) 
				Variable variable = new Variable(this)
				{
					Path = cfgVariable.Path,
					Name = cfgVariable.Name,
					CustomName = cfgVariable.CustomName,
					Comment = cfgVariable.Comment,
					Offset = cfgVariable.Offset,
					Size = cfgVariable.Size,
					DataType = cfgVariable.DataType,
					IsInput = cfgVariable.IsInput,
					IsAlignmentEntry = cfgVariable.IsAlignmentEntry,
					PdoIndex = cfgVariable.PdoIndex,
					PdoEntryIndex = cfgVariable.PdoEntryIndex,
					PdoEntrySubIndex = cfgVariable.PdoEntrySubIndex,
					SortingOrder = cfgVariable.SortingOrder,
				};

				// alias list
				foreach (var cfgAliasVariable in _slave.EniSlave.VariablesData.AliasList.Where(a =>
					a.PdoIndex == cfgVariable.Pdo.Index &&
					a.PdoEntryIndex == cfgVariable.PdoEntry.Index &&
					a.PdoEntrySubIndex == cfgVariable.PdoEntry.Subindex &&
					a.IsOutput != cfgVariable.IsInput))
				{
					// convert readonly variable(EcEniSlaveVariables.AliasVariable) to UI variable(EcSlaveCfgVariables.AliasVariable) 
					AliasVariable aliasVariable = new AliasVariable
					{
						FullName = cfgAliasVariable.FullName,
						AbsoluteOffset = cfgAliasVariable.AbsoluteOffset,
						Name = cfgAliasVariable.Name,
						Size = cfgAliasVariable.Size,
					};

					// These aliases are copies. Editing them does not touch the eni or
					// ConfigAliasList.
					variable.AliasList.Add(aliasVariable);
				}

				// add variable to list
				variables.Add(variable);
			}

			// assign list
			this.Variables = variables.AsReadOnly();

			// update cfg process image variable list
			EcListHelper.Update(_modifier,
				new EcEniSlaveVariables.ItemListVariable(_slave.EniSlave.VariablesData.Variables),
				new ItemListVariable(ConfigVariables));

			// update cfg process image variable alias list
			EcListHelper.Update(this._modifierAliasList,
				new EcEniSlaveVariables.ItemListAliasVariable(_slave.EniSlave.VariablesData.AliasList),
				new ItemListAliasVariable(ConfigAliasList));
			
			return true;
		}

		/// <summary>Write the name for variable.</summary>
		/// <param name="variable">The variable.</param>
		/// <param name="variableName">Name of the variable.</param>
		/// <param name="changeCompleteVariableName">Set true if the current project needs the entire variable name editing feature. (xml only)</param>
		/// <param name="skipUpdateDependencies">True to skip update dependencies.</param>
		/// <remarks>Missing process image update.</remarks>
		public void WriteName(Variable variable, string variableName, bool changeCompleteVariableName, bool skipUpdateDependencies = false)
		{
			// skip virtual variables
			if (variable.PdoEntry == null)
				return;

			// With the complete-name mode, only the custom full name is set, and related entries
			// keep their root names.
			if (changeCompleteVariableName)
			{
				variable.PdoEntry.CustomProcessVariableName = variableName;
			}
			else
			{
				variable.PdoEntry.Name = variableName;
			}

			//rename all dependencies
			if (!changeCompleteVariableName)
			{
				// Renaming the entry name also renames the shared root name. All entries of the
				// same Pdo whose RootVarName equals the old one follow, so grouped entries keep a
				// common root.
				var path = variable.PdoEntry.RootVarName;

				if (path != null)
				{
					// This query is lazy, but only RootVarName is changed in the loop while the
					// filter reads it. Each entry is tested before its own update, so every match
					// is still visited once.
					var relatedPdoEntries = variable.Pdo.PdoEntries.Where(entry => entry.RootVarName == path);

					foreach (var relatedPdoEntry in relatedPdoEntries)
					{
						relatedPdoEntry.RootVarName = variableName;
					}
				}
			}

			// eni -> slave -> configValue Widget/Tree/Controller
			_slave.PdosData.Write(variable.Pdo, null, variable.Pdo.PdoEntries.ToList(), skipUpdateDependencies);
		}

		/// <summary>Write the comment for variable.</summary>
		/// <param name="variable">The variable.</param>
		/// <param name="comment">The comment.</param>
		public void WriteComment(Variable variable, string comment)
		{
			// skip virtual variables
			if (variable.PdoEntry == null)
				return;

			// change data in eni
			variable.PdoEntry.Comment = comment;

			// eni -> slave -> configValue Widget/Tree/Controller
			_slave.PdosData.Write(variable.Pdo, null, variable.Pdo.PdoEntries.ToList(), false);
		}

		/// <summary>Add variable.</summary>
		/// <param name="pdo">The Pdo.</param>
		/// <param name="pdoName">Name of the pdo.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="arrayCount">The array count.</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool AddVariable(EcSlaveCfgPdo.Pdo pdo, string pdoName, EcEniSlaveCoe.OdDataType dataType, uint arrayCount)
		{
			// No PdoEntry is set here, so the list key of a new variable has an empty entry part.
			// SortingOrder stays 0, which makes AddListItem compute the next order.
			ConfigVariable variable = new ConfigVariable
			{
				Pdo = pdo.ToListItem(),
				PdoName = pdoName,
				DataTypeName = dataType.Name,
				DataTypeSize = dataType.BitSize,
				ArrayCount = arrayCount
			};

			// add variable to list
			ConfigVariables.Add(variable);

			// update process image on add, edi not allow that at this time
			return WriteVariables(ConfigVariables);
		}

		/// <summary>Delete variable.</summary>
		/// <param name="pdo">The Pdo.</param>
		/// <param name="pdoEntry">The PDO entry.</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool DeleteVariable(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry)
		{
			// find variable in list
			var variable = ConfigVariables.FirstOrDefault(s => s.Pdo.Equals(pdo.ToListItem()) && string.Equals(s.PdoEntry, pdoEntry.ToListItem()));

			// not found
			if (variable == null)
				return false;

			// remove variable from list
			ConfigVariables.Remove(variable);

			// update process image on delete, edi not allow that at this time
			return WriteVariables(ConfigVariables);
		}

		/// <summary>Add alias.</summary>
		/// <param name="pdo">The Pdo.</param>
		/// <param name="pdoEntry">The PDO entry.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="name">The name.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <param name="skipUpdateDependencies">True to skip update dependencies.</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool AddAlias(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, uint offset, string name, EcEniSlaveCoe.OdDataType dataType, bool skipUpdateDependencies = false)
		{
			// find variable in list
			var variable = ConfigVariables.FirstOrDefault(s => s.Pdo.Equals(pdo.ToListItem()) && string.Equals(s.PdoEntry, pdoEntry.ToListItem()));

			// not found
			if (variable == null)
				return false;

			// convert readonly variable(EcSlaveCfgVariables.AliasVariable) to UI variable(EcEniSlaveVariables.AliasVariable)
			ConfigAliasVariable aliasVariable = new ConfigAliasVariable
			{
				PdoIndex = pdo.Index,
				PdoEntryIndex = pdoEntry.Index,
				PdoEntrySubIndex = pdoEntry.Subindex ?? 0,
				Name = name,
				DataTypeName = dataType.Name,
				Size = dataType.BitSize,
				AbsoluteOffset = offset,
				IsOutput = pdo.IsOutput,
			};

			// add variable to list
			ConfigAliasList.Add(aliasVariable);

			// update process image on add, edi not allow that at this time
			return WriteAliasList(ConfigAliasList, skipUpdateDependencies);

		}

		/// <summary>Write alias name.</summary>
		/// <param name="pdo">The Pdo.</param>
		/// <param name="pdoEntry">The PDO entry.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="newname">The newname.</param>
		/// <param name="skipUpdateDependencies">True to skip update dependencies.</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool WriteAliasName(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, uint offset, string newname, bool skipUpdateDependencies = false)
		{
			// find alias variable in list
			var aliasVariable = ConfigAliasList.FirstOrDefault(s =>
				s.PdoIndex.Equals(pdo.Index) &&
				s.PdoEntryIndex.Equals(pdoEntry.Index) &&
				s.PdoEntrySubIndex.Equals(pdoEntry.Subindex ?? 0) &&
				s.IsOutput.Equals(pdo.IsOutput) &&
				s.AbsoluteOffset.Equals(offset)
			);

			// not found
			if (aliasVariable == null)
				return false;

			// change name
			aliasVariable.Name = newname;

			// update process image on write, edi not allow that at this time
			return WriteAliasList(ConfigAliasList, skipUpdateDependencies);

		}

		/// <summary>Delete alias.</summary>
		/// <param name="pdo">The Pdo.</param>
		/// <param name="pdoEntry">The PDO entry.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="skipUpdateDependencies">True to skip update dependencies.</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool DeleteAlias(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, uint offset, bool skipUpdateDependencies = false)
		{
			// find variable in list
			var aliasVariable = ConfigAliasList.FirstOrDefault(
				p => p.PdoIndex.Equals(pdo.Index) && p.PdoEntryIndex.Equals(pdoEntry.Index) && p.PdoEntrySubIndex.Equals(pdoEntry.Subindex ?? 0) && p.IsOutput.Equals(pdo.IsOutput) && p.AbsoluteOffset.Equals(offset)
			);

			// not found
			if (aliasVariable == null)
				return false;

			// remove variable from list
			ConfigAliasList.Remove(aliasVariable);

			// update process image on delete, edi not allow that at this time
			return WriteAliasList(ConfigAliasList, skipUpdateDependencies);

		}

		/// <summary>Can move a pdo entry in a specific direction.</summary>
		/// <param name="pdo">The Pdo.</param>
		/// <param name="pdoEntry">The PDO entry.</param>
		/// <param name="step">The movement step.
		/// <br />>0 move forward
		/// <br />0 move backwards</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool CanMoveVariable(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, int step)
		{
			// find pdo in eni
			EcEniSlavePdo.Pdo found_pdo = _slave.EniSlave.PdosData.Pdos.FirstOrDefault(
				p => p.IsOutput == pdo.IsOutput && p.Index == pdo.Index
			);

			// not found
			if (found_pdo == null)
				return false;

			// find pdo entry in eni
			EcEniSlavePdo.PdoEntry found_entry = found_pdo.PdoEntries.FirstOrDefault(
				e => e.Index == pdoEntry.Index && e.Subindex == pdoEntry.Subindex
			);

			// not found
			if (found_entry == null)
				return false;

			// check variable movement
			return _slave.EniSlave.VariablesData.CanMoveVariable(found_pdo, found_entry, step);
		}

		/// <summary>Move a pdo entry in a specific direction.</summary>
		/// <param name="pdo">The Pdo.</param>
		/// <param name="pdoEntry">The PDO entry.</param>
		/// <param name="step">The movement step.
		/// <br />>0 move forward
		/// <br />0 move backwards</param>
		/// <returns>True if successful, false otherwise.</returns>
		public bool MoveVariable(EcSlaveCfgPdo.Pdo pdo, EcSlaveCfgPdo.PdoEntry pdoEntry, int step)
		{
			// find pdo in eni
			EcEniSlavePdo.Pdo found_pdo = _slave.EniSlave.PdosData.Pdos.FirstOrDefault(
				p => p.IsOutput == pdo.IsOutput && p.Index == pdo.Index
			);

			// not found
			if (found_pdo == null)
				return false;

			// find pdo entry in eni
			EcEniSlavePdo.PdoEntry found_entry = found_pdo.PdoEntries.FirstOrDefault(
				e => e.Index == pdoEntry.Index && e.Subindex == pdoEntry.Subindex
			);

			// not found
			if (found_entry == null)
				return false;

			// move variable in list
			_slave.EniSlave.VariablesData.MoveVariable(found_pdo, found_entry, step);

			// verify
			_slave.EniSlave.Device.VerifyUpdateDependencies(false);

			// update process image on move, edi not allow that at this time
			bool modified;
			// After a move, the eni is the source. The config list is refreshed so its sorting
			// orders match the eni.
			EcListHelper.Update(
				_modifier,
				new EcEniSlaveVariables.ItemListVariable(_slave.EniSlave.VariablesData.Variables),
				new ItemListVariable(ConfigVariables),
				out modified);
			// Notification and dependency update run only if the refresh changed the config list.
			if (modified)
			{
				_slave.Device.Notifier.Add(NotificationCode.EOnEditPdo, _slave);
				_slave.UpdateSlaveDependencies(false);
			}

			// finally
			return true;
		}

		/// <summary>Calculate Pdo Offset.</summary>
		/// <param name="pdo">The Pdo.</param>
		/// <returns>Pdo Offset to subtract from the absolute offset.</returns>
		public uint CalculatePdoOffset(EcSlaveCfgPdo.Pdo pdo)
		{
			// Subtracting this from an absolute offset gives the offset inside the Pdo.
			return _slave.EniSlave.VariablesData.CalculatePdoOffset(pdo.Index, pdo.IsOutput);
		}

		/// <summary>Calculates the absolute bit offset of a slaves service data section.</summary>
		/// <param name="slave">The Master Slave.</param>
		/// <param name="isInput">true to input pdo or false to output pdo.</param>
		/// <param name="su">The identifier of the Service Data Section.</param>
		/// <returns>The absolute bit offset of section.</returns>
		public static uint CalcAbsoluteBitOffsetOfSlaveSu(EcSlave slave, bool isInput, uint su)
		{
			// internal error
			if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgVariables.CalcAbsoluteBitOffsetOfSlaveSu(): slave is null!")) 
				return 0;

			// This is the lowest bit offset among variables with the given direction and section.
			// Variables without a Pdo or section fall into section 0. If no variable matches,
			// FirstOrDefault yields 0.
			return slave.VariablesData.Variables
				.Where(v => v.IsInput == isInput && (v.Pdo == null || v.Pdo.Su == null ? 0 : v.Pdo.Su.Value) == su)
				.ToList()
				.OrderBy(v => v.Offset)
				.Select(v => v.Offset)
				.FirstOrDefault();
		}

		/// <summary>Calculates the absolute bit offset of a process image slaves service data section.</summary>
		/// <param name="slave">The Master Slave.</param>
		/// <param name="isInput">true to input pdo or false to output pdo.</param>
		/// <param name="su">The identifier of the Service Data Section.</param>
		/// <returns>The absolute bit offset of section.</returns>
		public static uint CalcAbsoluteBitOffsetOfPiSlaveSu(EcSlave slave, bool isInput, uint su)
		{
			// internal error
			if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgVariables.CalcAbsoluteBitOffsetOfPiSlaveSu(): slave is null!"))
				return 0;

			// find pi slave
			var piSlave = slave.Device.ProcessImage.GetSlave(slave);
			// If the slave has no process image counterpart, the section start is 0.
			if (piSlave == null)
				return 0;

			// This applies the same rule as the slave-side query, but to the process image copy of
			// the slave. Both values must be built the same way so that their difference in
			// OffsetCalculator is a pure shift.
			return piSlave.VariablesData.Variables
				.Where(v => v.IsInput == isInput && (v.Pdo == null || v.Pdo.Su == null ? 0 : v.Pdo.Su.Value) == su)
				.ToList()
				.OrderBy(v => v.Offset)
				.Select(v => v.Offset)
				.FirstOrDefault();
		}

		/// <summary>Calculate absolute bit offset of variable.</summary>
		/// <param name="variable">The variable.</param>
		/// <returns>The absolute bit offset.</returns>
		public static uint CalcAbsoluteBitOffsetOfVariable(Variable variable)
		{
			// A new calculator is used per call, so no cache carries over. For many variables, use
			// one OffsetCalculator instance instead.
			OffsetCalculator offsetCalculator = new OffsetCalculator();
			return offsetCalculator.CalcAbsoluteBitOffset(variable);
		}

		/// <summary>Return the corresponding process image variable by ref.</summary>
		/// <param name="variable">The variable.</param>
		/// <returns>Process image variable, or NULL, in case of error.</returns>
		public static EcEniSlaveVariables.Variable GetProcessImageVariable(Variable variable)
		{
			// internal error
			if (Logger.InternalError.AssertArgument(variable != null, "EcSlaveCfgVariables.GetProcessImageVariable(): variable is null!"))
				return null;

			// preconditions
			if (variable.Slave == null)
				return null;

			// find pi slave
			EcEniSlave piSlave = variable.Slave.Device.ProcessImage.GetSlave(variable.Slave);
			// If the slave has no process image counterpart, null is returned. The same happens
			// when no variable matches all three indices.
			if (piSlave == null)
				return null;

			// find process image variable by value
			return piSlave.VariablesData.Variables.FirstOrDefault(
				v => v.PdoIndex == variable.PdoIndex && v.PdoEntryIndex == variable.PdoEntryIndex && v.PdoEntrySubIndex == variable.PdoEntrySubIndex
			);
		}

		/// <summary>Rewrite ConfigVariables.</summary>
		/// <param name="variables">The variable list.</param>
		/// <param name="skipUpdateDependencies">True to skip update dependencies.</param>
		/// <returns>True if successful, false otherwise.</returns>
		/// <remarks>Missing process image update.</remarks>
		public bool WriteVariables(List<ConfigVariable> variables, bool skipUpdateDependencies = false)
		{
			// update given variables
			ConfigVariables = variables;

			// update given variables in eni
			bool modified;
			// Direction here is config list to eni. Read uses the reverse direction, so a change
			// made here has to reach the eni before the next Read copies the eni back.
			if (!EcListHelper.Update(
					_modifier,
					new ItemListVariable(ConfigVariables),
					new EcEniSlaveVariables.ItemListVariable(_slave.EniSlave.VariablesData.Variables),
					out modified))
			{
				return false;
			}
			// Notification and dependency update happen only when the helper reports an actual
			// change. Writing an unchanged list therefore has no side effects.
			if (modified)
			{
				// send notification
				_slave.Device.Notifier.Add(NotificationCode.EOnEditPdo, _slave);

				// update eni
				_slave.UpdateSlaveDependencies(skipUpdateDependencies);
			}


			// finally
			return true;
		}

		/// <summary>Updates the process data variables alias list used for new process image generation.</summary>
		/// <param name="aliasList">The alias list.</param>
		/// <param name="skipUpdateDependencies">True to skip update dependencies.</param>
		/// <returns>True if successful, false otherwise.</returns>
		/// <remarks>No action message.</remarks>
		public bool WriteAliasList(List<ConfigAliasVariable> aliasList, bool skipUpdateDependencies = false)
		{
			// update given alias list
			ConfigAliasList = aliasList;

			// update given variables in eni
			bool modified;
			// Direction here is config alias list to eni alias list. Read runs the reverse
			// direction.
			if (!EcListHelper.Update(
					this._modifierAliasList,
				new ItemListAliasVariable(this.ConfigAliasList),
				new EcEniSlaveVariables.ItemListAliasVariable(_slave.EniSlave.VariablesData.AliasList),
					out modified))
			{
				return false;
			}
			if (modified)
			{
				// message
				_slave.Device.Notifier.Add(NotificationCode.EOnEditPdo, _slave);

				// update eni
				_slave.UpdateSlaveDependencies(skipUpdateDependencies);
			}


			// finally
			return true;
		}

		#region helper classes

		// item list
		/// <summary>ItemListVariable. </summary>
		public class ItemListVariable : EcListHelper.IItemList
		{
			/// <summary>The wrapped list.</summary>
			private readonly List<ConfigVariable> _list;

			/// <summary>Initializes a new instance of the <see cref="ItemListVariable"/> class.</summary>
			/// <param name="list">The list.</param>
			public ItemListVariable(List<ConfigVariable> list)
			{
				// internal error
				if (Logger.InternalError.AssertListArgument(list, "EcSlaveCfgVariables.ItemListInitCmd: list is null!")) 
					throw new ArgumentNullException("list");

				// A null list is rejected here, so every wrapper created in this class holds a
				// real list.
				this._list = list;
			}

			/// <summary>Get the item at the specified index.</summary>
			/// <param name="idx">Zero-based index of the.</param>
			/// <returns>The item value.</returns>
			public EcListHelper.IItem Get(int idx)
			{
				return _list[idx];
			}

			/// <summary>Get the size of the list.</summary>
			/// <returns>The number of items.</returns>
			public int Size()
			{
				return _list.Count;
			}

			/// <summary>Clear this object to its blank/initial state.</summary>
			public void Clear()
			{
				_list.Clear();
			}

			/// <summary>Add a variable.</summary>
			/// <param name="variable">The variable.</param>
			public void Add(ConfigVariable variable)
			{
				_list.Add(variable);
			}

			/// <summary>Add a list of variable.</summary>
			/// <param name="variable">The variable list.</param>
			public void AddRange(IEnumerable<ConfigVariable> variable)
			{
				_list.AddRange(variable);
			}

			/// <summary>Remove a variable.</summary>
			/// <param name="variable">The variable.</param>
			public void Remove(ConfigVariable variable)
			{
				_list.Remove(variable);
			}
		}

		/// <summary>This class represents an alias that wants to add or update a process data variable.</summary>
		public class ItemListAliasVariable : EcListHelper.IItemList
		{
			/// <summary>The wrapped list.</summary>
			private readonly List<ConfigAliasVariable> _list;

			/// <summary>Initializes a new instance of the <see cref="ItemListAliasVariable"/> class.</summary>
			/// <param name="list">The list.</param>
			public ItemListAliasVariable(List<ConfigAliasVariable> list)
			{
				this._list = list;
			}

			/// <summary>Get the item at the specified index.</summary>
			/// <param name="idx">Zero-based index of the.</param>
			/// <returns>The item value.</returns>
			public EcListHelper.IItem Get(int idx)
			{
				return _list[idx];
			}

			/// <summary>Get the size of the list.</summary>
			/// <returns>The number of items.</returns>
			public int Size()
			{
				return _list.Count;
			}

			/// <summary>Clear this object to its blank/initial state.</summary>
			public void Clear()
			{
				_list.Clear();
			}

			/// <summary>Add a variable alias list.</summary>
			/// <param name="aliasVariable">The alias variable.</param>
			public void Add(ConfigAliasVariable aliasVariable)
			{
				_list.Add(aliasVariable);
			}

			/// <summary>Add a range of variable alias list.</summary>
			/// <param name="aliasVariable">The alias variable.</param>
			public void AddRange(IEnumerable<ConfigAliasVariable> aliasVariable)
			{
				_list.AddRange(aliasVariable);
			}

			/// <summary>Remove a variable alias list.</summary>
			/// <param name="aliasVariable">The alias variable.</param>
			public void Remove(ConfigAliasVariable aliasVariable)
			{
				_list.Remove(aliasVariable);
			}
		}

		// modifier
		/// <summary>Modifies the variable list within an EtherCAT slave. </summary>
		public class Modifier : EcListHelper.IItemListModifier
		{
			/// <summary>The EtherCAT slave.</summary>
			private readonly EcSlave _slave;

			/// <summary>The eni slave.</summary>
			private readonly EcEniSlave _eniSlave;

			/// <summary>Initializes a new instance of the <see cref="EcSlaveCfgVariables.Modifier"/> class.</summary>
			/// <param name="slave">The EtherCAT slave.</param>
			/// <param name="eniSlave">The EniSlave.</param>
			public Modifier(EcSlave slave, EcEniSlave eniSlave)
			{
				// internal error
				if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgVariables.Modifier: slave is null!")) 
					throw new ArgumentNullException("slave");
				// Both the slave and its eni slave are required. Constructing the owning
				// collection for a slave without an eni slave throws here.
				if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgVariables.Modifier: eniSlave is null!")) 
					throw new ArgumentNullException("eniSlave");

				this._slave = slave;
				this._eniSlave = eniSlave;
			}

			/// <summary>Query if 'variable' is alignment pdo entry.</summary>
			/// <param name="variable">The variable.</param>
			/// <returns>True if alignment pdo entry, false if not.</returns>
			private bool IsAlignmentPdoEntry(ConfigVariable variable)
			{
				// A config variable with no Pdo name stands for an alignment gap. All modifier
				// operations skip such entries and report success, so gaps are never added, edited
				// or removed through this list.
				return String.IsNullOrEmpty(variable.PdoName);
			}

			/// <summary>Query if 'variable' is alignment pdo entry.</summary>
			/// <param name="variable">The variable.</param>
			/// <returns>True if alignment pdo entry, false if not.</returns>
			private bool IsAlignmentPdoEntry(EcEniSlaveVariables.Variable variable)
			{
				// An eni variable with no name is treated as an alignment gap. This is the same
				// rule as for config variables, so both sides skip the same entries.
				return String.IsNullOrEmpty(variable.Name);
			}

			/// <summary>Add an item to the list.</summary>
			/// <param name="items">The item list.</param>
			/// <param name="item">The item.</param>
			/// <returns>True if successful, false otherwise.</returns>
			public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
			{
				// config variable to eni variable
				if (item is ConfigVariable)
				{
					// cast
					ConfigVariable variable = item as ConfigVariable;

					// ignore alignment pdo entries
					if (IsAlignmentPdoEntry(variable))
						return true;

					// find pdo in eni
					var pdo = EcListHelper.FindItem(new EcSlaveCfgPdo.ItemListPdo(this._slave.PdosData.Pdos), variable.Pdo) as EcSlaveCfgPdo.Pdo;
					// The config Pdo is resolved by its list key string. If no Pdo has that key,
					// the add fails.
					if (pdo == null)
						return false;

					// get variable parameters
					var pdoName = variable.PdoName;
					var dataType = variable.DataTypeName;
					var size = variable.DataTypeSize;
					var arrayCount = variable.ArrayCount;
					var maxSortingOrder = variable.SortingOrder;

					// find pdo in eni
					EcEniSlavePdo.Pdo found_pdo = this._eniSlave.PdosData.Pdos.FirstOrDefault(
						p => p.IsOutput == pdo.IsOutput && p.Index == pdo.Index
					);

					// not found
					if (found_pdo == null)
						return false;

					// A sorting order of 0 means none was given, which is the case for variables
					// created by AddVariable. When the XML slave feature for variables is active,
					// the new variable goes after the highest existing order. Example: existing
					// orders 3 and 7 give 8.
					if (maxSortingOrder == 0 && EcEniEngineDefaults.EnableXmlSlaveSupport && _slave.XmlSlaveData.IsSupported && _slave.XmlSlaveData.IsFeatureSupportedByEniSlave(EcEniSlaveXml.EFeature.Variables))
					{
						foreach(var item2 in _slave.VariablesData.Variables.Where(x => maxSortingOrder < x.SortingOrder))
						{
							maxSortingOrder = item2.SortingOrder;
						}
						// This is incremented even when no existing variable had a higher order,
						// so the first added variable gets order 1, not 0.
						maxSortingOrder++;
					}

					//add variable to eni
					bool editCompleteVariableName = _slave.Device.Emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean();
					if (!this._eniSlave.VariablesData.AddVariable(found_pdo, pdoName, dataType, size, arrayCount, maxSortingOrder, editCompleteVariableName))
						return false;

					return true;
				}

				// eni variable to config variable
				if (items is EcSlaveCfgVariables.ItemListVariable && item is EcEniSlaveVariables.Variable)
				{
					// cast
					ItemListVariable list = items as ItemListVariable;
					EcEniSlaveVariables.Variable variable = item as EcEniSlaveVariables.Variable;

					// ignore alignment pdo entries
					if (IsAlignmentPdoEntry(variable))
						return true;

					// The new config variable is filled from the eni variable in the string key
					// format used by ToListItem.
					ConfigVariable cfgVariable = new ConfigVariable();
					ConfigVariable.Convert(variable, cfgVariable);
					list.Add(cfgVariable);

					return true;
				}

				// failed to read input
				return false;
			}

			/// <summary>Edit an item in the list.</summary>
			/// <param name="src">The source config/eni item.</param>
			/// <param name="dst">The destination config/eni item.</param>
			/// <returns>True if successful, false otherwise.</returns>
			public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
			{
				// config variable to eni variable
				if (src is ConfigVariable && dst is EcEniSlaveVariables.Variable)
				{
					// cast
					ConfigVariable variable = src as ConfigVariable;
					EcEniSlaveVariables.Variable found_pdo = dst as EcEniSlaveVariables.Variable;

					// ignore alignment pdo entries
					if (IsAlignmentPdoEntry(variable))
						return true;

					// name
					if (variable.PdoName != null)
					{
						// The name is written only when it differs. This avoids eni writes, and
						// with them change notifications, for unchanged entries.
						if (found_pdo.Name == null || !found_pdo.Name.Equals(variable.PdoName))
						{
							bool editCompleteVariableName = _slave.Device.Emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean();
							if (editCompleteVariableName == false)
							{
								_eniSlave.VariablesData.WriteName(found_pdo, variable.PdoName, editCompleteVariableName);
							}
							else
							{
								_eniSlave.VariablesData.WriteName(found_pdo, variable.PdoName, editCompleteVariableName);
							}
						}
					}
					// comment
					if (variable.Comment != null)
					{
						// The comment follows the same rule as the name. A null config comment
						// leaves the eni comment untouched.
						if (found_pdo.Comment == null || !found_pdo.Comment.Equals(variable.Comment))
						{
							_eniSlave.VariablesData.WriteComment(found_pdo, variable.Comment);
						}
					}

					return true;
				}

				// eni variable to config variable
				if (src is EcEniSlaveVariables.Variable && dst is ConfigVariable)
				{
					// cast
					EcEniSlaveVariables.Variable variable = src as EcEniSlaveVariables.Variable;
					ConfigVariable cfgVariable = dst as ConfigVariable;

					// ignore alignment pdo entries
					if (IsAlignmentPdoEntry(variable))
						return true;

					// This overwrites every converted field of the existing config object in
					// place, including ArrayCount, which is set back to 0.
					ConfigVariable.Convert(variable, cfgVariable);

					return true;
				}

				// failed to find item in list
				return false;
			}

			/// <summary>Remove an item from the list.</summary>
			/// <param name="items">The item list.</param>
			/// <param name="item">The item.</param>
			/// <returns>True if successful, false otherwise.</returns>
			public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
			{
				// eni variable to config variable
				if (items is EcEniSlaveVariables.ItemListVariable && item is EcEniSlaveVariables.Variable)
				{
					// cast
					EcEniSlaveVariables.Variable variable = item as EcEniSlaveVariables.Variable;

					// ignore alignment pdo entries
					if (IsAlignmentPdoEntry(variable))
						return true;

					// find pdo in eni
					var config_pdo = EcListHelper.FindItem(new EcSlaveCfgPdo.ItemListPdo(this._slave.PdosData.Pdos), variable.Pdo) as EcSlaveCfgPdo.Pdo;
					// Removal needs the entry to exist in the config Pdo and in the eni Pdo. If
					// either lookup fails, nothing is deleted and false is returned.
					if (config_pdo == null)
						return false;

					// find pdo in eni
					var found_entry = EcListHelper.FindItem(new EcSlaveCfgPdo.ItemListPdoEntry(config_pdo.PdoEntries), variable.PdoEntry) as EcSlaveCfgPdo.PdoEntry;
					if (found_entry == null)
						return false;

					// find pdo in eni
					EcEniSlavePdo.Pdo found_pdo = this._eniSlave.PdosData.Pdos.FirstOrDefault(
						p => p.IsOutput == config_pdo.IsOutput && p.Index == config_pdo.Index
					);

					// not found
					if (found_pdo == null)
						return false;

					// find variable in eni
					EcEniSlavePdo.PdoEntry found_variable = found_pdo.PdoEntries.FirstOrDefault(
						e => e.Index == found_entry.Index && e.Subindex == found_entry.Subindex
					);

					// not found
					if (found_variable == null)
						return false;

					// rmove variable from eni
					this._eniSlave.VariablesData.DeleteVariable(found_pdo, found_variable);

					return true;
				}

				// config variable to eni variable
				if (items is EcSlaveCfgVariables.ItemListVariable && item is ConfigVariable)
				{
					// cast
					ItemListVariable list = items as ItemListVariable;
					ConfigVariable variable = item as ConfigVariable;

					// ignore alignment pdo entries
					if (IsAlignmentPdoEntry(variable))
						return true;

					// rmove variable from list
					list.Remove(variable);

					return true;
				}

				// failed to read input
				return false;
			}

			/// <summary>Query if two items are equal.</summary>
			/// <param name="src">The source item.</param>
			/// <param name="dst">The destination item.</param>
			/// <returns>True if equal, false if not.</returns>
			public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
			{
				// convert config or eni variable to comparable type
				ConfigVariable srcVariable;
				// Both sides are brought to ConfigVariable form, so config and eni items are
				// compared in the same string format.
				if (src is EcEniSlaveVariables.Variable)
				{
					srcVariable = new ConfigVariable();
					ConfigVariable.Convert(src as EcEniSlaveVariables.Variable, srcVariable);
				}
				else if (src is ConfigVariable)
				{
					srcVariable = src as ConfigVariable;
				}
				else
				{
					// invalid item type
					return false;
				}

				// convert config or eni variable to comparable type
				ConfigVariable dstVariable;
				if (dst is EcEniSlaveVariables.Variable)
				{
					dstVariable = new ConfigVariable();
					ConfigVariable.Convert(dst as EcEniSlaveVariables.Variable, dstVariable);
				}
				else if (dst is ConfigVariable)
				{
					dstVariable = dst as ConfigVariable;
				}
				else
				{
					// invalid item type
					return false;
				}

				// compare
				return EcListHelper.PropertiesEquals(srcVariable, dstVariable, "Pdo,PdoEntry");
			}

			/// <summary>Update the items using a full set of items same amount and order.</summary>
			/// <param name="src">The source items.</param>
			/// <param name="dst">The destination items.</param>
			/// <returns>True if successful, false otherwise.</returns>
			public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
			{
				// config variable to eni variable
				if (dst is EcEniSlaveVariables.ItemListVariable)
				{
					// A bulk replacement of the eni variable list is never done here. It is always
					// refused.
					return false;
				}

				// eni variable to config variable
				if (dst is ItemListVariable)
				{
					// cast
					ItemListVariable list = dst as ItemListVariable;
					// The list is cleared before the copy, so the result has exactly the same
					// order and count as src. An src item that is not a ConfigVariable becomes a
					// null entry.
					list.Clear();
					list.AddRange(from variable in src select variable as ConfigVariable);

					// finally
					return true;
				}

				// failed to read input
				return false;
			}
		}

		/// <summary>Modifies the variable alias list within an EtherCAT slave. </summary>
		public class ModifierAliasList : EcListHelper.IItemListModifier
		{
			/// <summary>The EtherCAT slave.</summary>
			private readonly EcSlave _slave;

			/// <summary>The eni slave.</summary>
			private readonly EcEniSlave _eniSlave;

			/// <summary>Initializes a new instance of the <see cref="EcSlaveCfgVariables.ModifierAliasList"/> class.</summary>
			/// <param name="slave">The EtherCAT slave.</param>
			/// <param name="eniSlave">The EniSlave.</param>
			public ModifierAliasList(EcSlave slave, EcEniSlave eniSlave)
			{
				// internal error
				if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgVariables.ModifierAliasList: slave is null!"))
					throw new ArgumentNullException("slave");
				// This applies the same requirement as the variable modifier: a missing eni slave
				// throws during construction.
				if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgVariables.ModifierAliasList: eniSlave is null!"))
					throw new ArgumentNullException("eniSlave");

				this._slave = slave;
				this._eniSlave = eniSlave;
			}

			/// <summary>Add an item to the list.</summary>
			/// <param name="items">The item list.</param>
			/// <param name="item">The item.</param>
			/// <returns>True if successful, false otherwise.</returns>
			public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
			{
				// config variable to eni variable
				if (item is ConfigAliasVariable)
				{
					// cast
					ConfigAliasVariable variable = item as ConfigAliasVariable;

					// get arguments
					var pdoIndex = variable.PdoIndex;
					var pdoEntryIndex = variable.PdoEntryIndex;
					var pdoEntrySubIndex = variable.PdoEntrySubIndex;
					var name = variable.Name;
					var dataType = variable.DataTypeName;
					var size = variable.Size;
					var absoluteOffset = variable.AbsoluteOffset;
					var isOutput = variable.IsOutput;

					//add variable alias to eni
					return this._eniSlave.VariablesData.AddAlias2(pdoIndex, pdoEntryIndex, pdoEntrySubIndex, isOutput, absoluteOffset, name, dataType, size, false);
				}

				// eni variable to config variable
				if (items is EcSlaveCfgVariables.ItemListAliasVariable && item is EcEniSlaveVariables.AliasVariable)
				{
					// cast
					ItemListAliasVariable list = items as ItemListAliasVariable;
					EcEniSlaveVariables.AliasVariable variable = item as EcEniSlaveVariables.AliasVariable;

					// The config alias copies all key fields from the eni alias, so its list key
					// matches the eni item.
					ConfigAliasVariable cfgAliasVariable = new ConfigAliasVariable
					{
						PdoIndex = variable.PdoIndex,
						PdoEntryIndex = variable.PdoEntryIndex,
						PdoEntrySubIndex = variable.PdoEntrySubIndex,
						Name = variable.Name,
						DataTypeName = variable.DataTypeName,
						Size = variable.Size,
						AbsoluteOffset = variable.AbsoluteOffset,
						IsOutput = variable.IsOutput
					};
					list.Add(cfgAliasVariable);

					// finally
					return true;
				}

				// failed to find item in list
				return false;
			}

			/// <summary>Edit an item in the list.</summary>
			/// <param name="src">The source config/eni item.</param>
			/// <param name="dst">The destination config/eni item.</param>
			/// <returns>True if successful, false otherwise.</returns>
			public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
			{
				// config variable to eni variable
				if (src is ConfigAliasVariable && dst is EcEniSlaveVariables.AliasVariable)
				{
					// cast
					ConfigAliasVariable cfgAliasVariable = src as ConfigAliasVariable;
					EcEniSlaveVariables.AliasVariable variable = dst as EcEniSlaveVariables.AliasVariable;

					// alias variable name
					if (!this._eniSlave.VariablesData.EditAlias2(
						variable.PdoIndex,
						variable.PdoEntryIndex,
						variable.PdoEntrySubIndex,
						variable.IsOutput,
						variable.AbsoluteOffset,
						cfgAliasVariable.Name,
						false))
					{
						return false;
					}

					// finally
					return true;
				}

				// eni variable to config variable
				if (src is EcEniSlaveVariables.AliasVariable && dst is ConfigAliasVariable)
				{
					// cast
					EcEniSlaveVariables.AliasVariable variable = src as EcEniSlaveVariables.AliasVariable;
					(dst as ConfigAliasVariable).PdoIndex = variable.PdoIndex;
					(dst as ConfigAliasVariable).PdoEntryIndex = variable.PdoEntryIndex;
					(dst as ConfigAliasVariable).PdoEntrySubIndex = variable.PdoEntrySubIndex;
					(dst as ConfigAliasVariable).Name = variable.Name;
					(dst as ConfigAliasVariable).DataTypeName = variable.DataTypeName;
					(dst as ConfigAliasVariable).Size = variable.Size;
					(dst as ConfigAliasVariable).AbsoluteOffset = variable.AbsoluteOffset;
					(dst as ConfigAliasVariable).IsOutput = variable.IsOutput;
					(dst as ConfigAliasVariable).IsRelativeOffset = variable.IsRelativeOffset;

					// finally
					return true;
				}

				// failed to find item in list
				return false;
			}

			/// <summary>Remove an item from the list.</summary>
			/// <param name="items">The item list.</param>
			/// <param name="item">The item.</param>
			/// <returns>True if successful, false otherwise.</returns>
			public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
			{
				// eni variable to config variable
				if (items is EcEniSlaveVariables.ItemListAliasVariable && item is EcEniSlaveVariables.AliasVariable)
				{
					// cast
					EcEniSlaveVariables.AliasVariable variable = item as EcEniSlaveVariables.AliasVariable;

					// The eni alias is identified by indices, direction and absolute offset, not
					// by name. Two aliases differing only in name cannot both be targeted.
					return this._eniSlave.VariablesData.DeleteAlias2(
							variable.PdoIndex,
							variable.PdoEntryIndex,
							variable.PdoEntrySubIndex,
							variable.IsOutput,
							variable.AbsoluteOffset,
							false);
				}

				// config variable to eni variable
				if (items is EcSlaveCfgVariables.ItemListAliasVariable && item is ConfigAliasVariable)
				{
					// cast
					ItemListAliasVariable list = items as ItemListAliasVariable;
					ConfigAliasVariable variable = item as ConfigAliasVariable;

					// rmove variable from list
					list.Remove(variable);

					return true;
				}

				// failed to read input
				return false;
			}

			/// <summary>Query if two items are equal.</summary>
			/// <param name="src">The source item.</param>
			/// <param name="dst">The destination item.</param>
			/// <returns>True if equal, false if not.</returns>
			public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
			{
				// compare
				return EcListHelper.PropertiesEquals(src, dst, "FullName"); // do not use the name for comparison, because the name can be edited in the widget without writing the complete alias list to the eni file.
			}

			/// <summary>Update the items using a full set of items same amount and order.</summary>
			/// <param name="src">The source items.</param>
			/// <param name="dst">The destination items.</param>
			/// <returns>True if successful, false otherwise.</returns>
			public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
			{
				// full list update is not supported for alias lists
				return false;
			}
		}

		/// <summary>This class represents a process data variable that wants to add to the process image.</summary>
		[XmlType("Variable")]
		public class ConfigVariable : EcListHelper.IItem
		{
			/// <summary>Gets or sets the Pdo.</summary>
			/// <value>The Pdo.</value>
			public string Pdo { get; set; }

			/// <summary>Gets or sets the PDO entry.</summary>
			/// <value>The PDO entry.</value>
			public string PdoEntry { get; set; }
			
			/// <summary>Gets or sets the name of the Pdo.</summary>
			/// <value>The name of the Pdo.</value>
			public string PdoName { get; set; }

			/// <summary>Gets or sets the comment.</summary>
			/// <value>The comment.</value>
			public string Comment { get; set; }

			/// <summary>Gets or sets the name of the data type.</summary>
			/// <value>The name of the data type.</value>
			public string DataTypeName { get; set; }

			/// <summary>Gets or sets the size of the data type.</summary>
			/// <value>The size of the data type.</value>
			public uint DataTypeSize { get; set; }

			/// <summary>Gets or sets the number of array elements.</summary>
			/// <value>Number of array elements, or 0 for a single variable.</value>
			public uint ArrayCount { get; set; }

			/// <summary>Gets or sets the sorting order.
			/// Order in which the variable should be listed for the eni.
			/// Can be different to the order in which the variables should be listed in the ui.</summary>
			/// <value>The sorting order.</value>
			public uint SortingOrder { get; set; }

			/// <summary>Get a unique list item identifier by combining individual properties.
			/// This property is used to compare items in a list.</summary>
			/// <returns>An identifier string.</returns>
			public string ToListItem()
			{
				// This key identifies a config variable by its Pdo and entry key strings only. Two
				// variables on the same entry are indistinguishable.
				return string.Format("Pdo=[{0}]-PdoEnry[{1}]", Pdo, PdoEntry);
			}

			/// <summary>Get a hash identifier by combining individual properties.
			/// This property is used to compare properties in a list by comparing the hash value.</summary>
			/// <returns>An identifier string.</returns>
			public int ToHashItem()
			{
				// Fields are joined without separators, so different field splits can give the
				// same string and hash. ArrayCount is left out, so changing only the array count
				// keeps the hash.
				return (""
					+ (String.IsNullOrEmpty(Pdo) ? "" : Pdo)
					+ (String.IsNullOrEmpty(PdoEntry) ? "" : PdoEntry)
					+ (String.IsNullOrEmpty(PdoName) ? "" : PdoName)
					+ (String.IsNullOrEmpty(Comment) ? "" : Comment)
					+ (String.IsNullOrEmpty(DataTypeName) ? "" : DataTypeName)
					+ (DataTypeSize)
					+ (SortingOrder)
				).GetHashCode();
			}

			/// <summary>Convert eni variable to ui (config) variable.</summary>
			/// <param name="srcVariable2">The eni variable.</param>
			/// <param name="dstVariable2">The ui variable.</param>
			/// <remarks>Needing special format for the ui variable.</remarks>
			public static void Convert(EcEniSlaveVariables.Variable srcVariable2, ConfigVariable dstVariable2)
			{
				//change the format for adding a job and updating the ui
				dstVariable2.Pdo = srcVariable2.Pdo.ToListItem();
				// Pdo and entry are stored as list key strings rather than references. This lets
				// the config list be serialized and matched again after a reload.
				dstVariable2.PdoEntry = srcVariable2.PdoEntry.ToListItem();
				dstVariable2.PdoName = srcVariable2.Name;
				dstVariable2.Comment = srcVariable2.Comment;
				dstVariable2.DataTypeName = srcVariable2.DataType;
				dstVariable2.DataTypeSize = srcVariable2.Size;
				dstVariable2.ArrayCount = 0; // never used or supported by eni.
				dstVariable2.SortingOrder = srcVariable2.SortingOrder;
			}

			/// <summary>Returns a string that represents the current object.</summary>
			/// <returns>A string that represents the current object.</returns>
			public override string ToString()
			{
				// The placeholder marks alignment entries, which have no Pdo name.
				if (String.IsNullOrEmpty(PdoName))
				{
					return "---";
				}

				return String.Format("{0} {1} {2}", Pdo, PdoEntry, PdoName);
			}

			/// <summary>Constructor. </summary>
			public ConfigVariable()
			{
				// default value
			}
		}

		/// <summary>This class represents a alias that wants to add to the process image or modify the alias list of the eni.</summary>
		[XmlType("AliasVariable")]
		public class ConfigAliasVariable : EcListHelper.IItem
		{
			/// <summary>Gets or sets the Pdo.</summary>
			/// <value>The Pdo.</value>
			public uint PdoIndex { get; set; }

			/// <summary>Gets or sets the PDO entry.</summary>
			/// <value>The PDO entry.</value>
			public uint PdoEntryIndex { get; set; }

			/// <summary>Gets or sets the PDO entry.</summary>
			/// <value>The PDO entry.</value>
			public uint PdoEntrySubIndex { get; set; }

			/// <summary>Gets or sets the name of this object.</summary>
			/// <value>The name.</value>
			public string Name { get; set; }

			/// <summary>Gets the full name.</summary>
			/// <value>The full name.</value>
			public string FullName { get; set; }

			/// <summary>Gets or sets the absolute offset.</summary>
			/// <value>The absolute offset.</value>
			public uint AbsoluteOffset { get; set; }

			/// <summary>Gets or sets the size of the Pdo.</summary>
			/// <value>The size of the Pdo.</value>
			public uint Size { get; set; }

			/// <summary>Gets or sets the name of the data type.</summary>
			/// <value>The name of the data type.</value>
			public string DataTypeName { get; set; }

			/// <summary>Gets or sets a value indicating whether this object is output.</summary>
			/// <value>True if this object is output, false if not.</value>
			public bool IsOutput { get; set; }

			/// <summary>Gets or sets a value indicating whether this object is relative offset.</summary>
			/// <value>True if this object is relative offset, false if not.</value>
			public bool IsRelativeOffset { get; set; }

			/// <summary>Get a unique list item identifier by combining individual properties.
			/// This property is used to compare items in a list.</summary>
			/// <returns>An identifier string.</returns>
			public string ToListItem()
			{
				// The absolute offset is part of the key, so several aliases on the same entry and
				// direction stay distinct as long as their offsets differ.
				return String.Format("Pdo=[{0}]-PdoEntryIndex[{1}]-PdoEntrySubIndex[{2}]-IsOutput[{3}]-OffSet[{4}]", PdoIndex, PdoEntryIndex, PdoEntrySubIndex, IsOutput, AbsoluteOffset);
			}

			/// <summary>Get a hash identifier by combining individual properties.
			/// This property is used to compare properties in a list by comparing the hash value.</summary>
			/// <returns>An identifier string.</returns>
			public int ToHashItem()
			{
				// As with ConfigVariable, fields are joined without separators. FullName is not
				// part of the hash.
				return (""
					+ (PdoIndex)
					+ (PdoEntryIndex)
					+ (PdoEntrySubIndex)
					+ (String.IsNullOrEmpty(Name) ? "" : Name)
					+ (String.IsNullOrEmpty(DataTypeName) ? "" : DataTypeName)
					+ (Size)
					+ (AbsoluteOffset)
					+ (IsOutput.ToString())
					+ (IsRelativeOffset.ToString())
				).GetHashCode();
			}

			/// <summary>Returns a string that represents the current object.</summary>
			/// <returns>A string that represents the current object.</returns>
			public override string ToString()
			{
				// Aliases without a name show the same placeholder as alignment entries.
				if (!String.IsNullOrEmpty(Name))
				{
					return Name;
				}
				else
				{
					return "---";
				}
			}

			/// <summary>Constructor. </summary>
			public ConfigAliasVariable()
			{
				// default value
			}
		}


		/// <summary>A alias variable. </summary>
		public class AliasVariable
		{
			/// <summary>Gets or sets the name of this object.</summary>
			/// <value>The name.</value>
			public string Name { get; set; }

			/// <summary>Gets the full name.</summary>
			/// <value>The full name.</value>
			public string FullName { get; set; }

			/// <summary>Gets or sets the absolute offset.</summary>
			/// <value>The absolute offset.</value>
			public uint AbsoluteOffset { get; set; }

			/// <summary>Gets or sets the size of the Pdo.</summary>
			/// <value>The size of the Pdo.</value>
			public uint Size { get; set; }
		}

		/// <summary>EcSlaveDiagPdo - Adapter class between eni variables and ui variables.</summary>
		public class Variable
		{
			/// <summary>Gets or sets the parent.</summary>
			/// <value>The parent.</value>
			private object Parent { get; set; }

			/// <summary>Gets or sets the full complete path of the variable.</summary>
			/// <value>The path.</value>
			public string Path { get; set; }

			/// <summary>Gets or sets the name of the variable.</summary>
			/// <value>The name.</value>
			public string Name { get; set; }

			/// <summary>The full name of the variable.</summary>
			/// <value>The name.</value>
			public string CustomName { get; set; }
			
			/// <summary>Gets or sets the offset.</summary>
			/// <value>The offset.</value>
			public uint Offset { get; set; }

			/// <summary>Gets or sets the size.</summary>
			/// <value>The size.</value>
			public uint Size { get; set; }

			/// <summary>Gets or sets the type of the data.</summary>
			/// <value>The type of the data.</value>
			public string DataType { get; set; }

			/// <summary>Gets or sets a value indicating whether this object is input.</summary>
			/// <value>True if this object is input, false if not.</value>
			public bool IsInput { get; set; }

			/// <summary>Gets or sets a value indicating whether the specified variable entry is a pdo gap.</summary>
			/// <value>True if the variable is a pdo entry used for pdo gaps, false if not.</value>
			public bool IsAlignmentEntry { get; set; }

			/// <summary>Gets or sets the comment.</summary>
			/// <value>The comment.</value>
			public string Comment { get; set; }

			/// <summary>Gets or sets the zero-based index of the Pdo.</summary>
			/// <value>The index of the Pdo.</value>
			public uint PdoIndex { get; set; }

			/// <summary>Gets or sets the index of the PDO entry.</summary>
			/// <value>The index of the PDO entry.</value>
			public uint PdoEntryIndex { get; set; }

			/// <summary>Gets or sets the index of the sub.</summary>
			/// <value>The index of the sub.</value>
			public uint PdoEntrySubIndex { get; set; }

			/// <summary>Gets or sets the sorting order.
			/// Defines in which order variables should be sorted in a list. Starting from 0 to n</summary>
			/// <value>The sorting order.</value>
			public uint SortingOrder { get; set; }


			// force variable values
			/// <summary>Gets or sets a value indicating whether this object is forced.</summary>
			/// <value>True if this object is forced, false if not.</value>
			public bool IsForced { get; set; }

			// watchlist
			/// <summary>Gets or sets a value indicating whether this object is in watchlist.</summary>
			/// <value>True if this object is in watchlist, false if not.</value>
			public bool IsInWatchlist { get; set; }


			// alias list
			/// <summary>Gets or sets the alias list of this variable.</summary>
			/// <value>The alias list.</value>
			public List<AliasVariable> AliasList { get; set; }


			/// <summary>Gets the full name of the variable.</summary>
			public string FullName
			{
				get
				{
					// A custom name wins over the path. Otherwise Path and Name are joined
					// directly. Example: Path "Inputs.Ch1." and Name "Value" give
					// "Inputs.Ch1.Value". A missing name gives Path followed by "---".
					if (!String.IsNullOrEmpty(CustomName))
					{
						return CustomName;
					}
					// Empty is returned only when both path and name are empty, so unnamed
					// alignment entries show nothing.
					if (String.IsNullOrEmpty(Path) && String.IsNullOrEmpty(Name))
					{
						return String.Empty;
					}
					if (!String.IsNullOrEmpty(Name))
					{
						return Path + Name;
					}
					return Path + "---";
				}
			}

			/// <summary>Gets the slave.</summary>
			/// <value>The slave.</value>
			public EcSlave Slave
			{
				get
				{
					// The parent may be a config or a diagnosis collection. Any other parent gives
					// no slave, and with it no Pdo and no PdoEntry.
					EcSlaveCfgVariables cfgVariables = Parent as EcSlaveCfgVariables;
					if (cfgVariables != null)
					{
						return cfgVariables.Slave;
					}
					EcSlaveDiagVariables diagVariables = Parent as EcSlaveDiagVariables;
					if (diagVariables != null)
					{
						return diagVariables.Slave;
					}
					return null;
				}
			}

			/// <summary>Gets the Pdo belonging to the variable.</summary>
			/// <value>The Pdo, or NULL, if not assigned to a section.</value>
			public EcSlaveCfgPdo.Pdo Pdo
			{
				get
				{
					EcSlave slave = Slave;
					if (slave == null)
						return null;

					// find pdo in slave
					return slave.PdosData.Pdos.FirstOrDefault(
						p => p.Index == PdoIndex && p.IsOutput == !IsInput
					);
				}
			}

			/// <summary>Gets the PDO entry.</summary>
			/// <value>The PDO entry.</value>
			public EcSlaveCfgPdo.PdoEntry PdoEntry
			{
				get
				{
					// preconditions
					EcSlaveCfgPdo.Pdo pdo = Pdo;
					if (pdo == null)
						return null;

					// find pdo entry with normal comparison
					EcSlaveCfgPdo.PdoEntry result = null;
					// An entry without a subindex matches only subindex 0.
					List<EcSlaveCfgPdo.PdoEntry> list = pdo.PdoEntries.Where(
						p => p.Index == PdoEntryIndex && ((p.Subindex == null) 
						? (PdoEntrySubIndex == 0) 
						: p.Subindex.Value == PdoEntrySubIndex)).ToList();
					// With several matching entries, the first one in Pdo order is used.
					if (list.Count >= 1)
						result = list[0];

					// still not found duplicate with normal comparisson?
					if (list.Count > 1 && result != null)
					{
						// use index as additional hint
						int idx = pdo.PdoEntries.IndexOf(result);
						if (idx != -1 && pdo.PdoEntries.Count > idx)
							result = pdo.PdoEntries[idx];
					}

					// finally
					return result;
				}
			}

			/// <summary>Initializes a new instance of the <see cref="EcSlaveCfgVariables.Variable"/> class.</summary>
			/// <param name="parent">The parent EtherCAT slave object.</param>
			public Variable(object parent)
			{
				// The parent is kept untyped so both config and diagnosis collections can own
				// variables. The Slave property resolves it.
				this.Parent = parent;

				// generate empty alias list
				AliasList = new List<AliasVariable>();
			}
		}

		/// <summary>Offset calculator. </summary>
		public class OffsetCalculator
		{
			/// <summary>The last slave. </summary>
			private EcSlave _lastSlave;

			/// <summary>The last slave su. </summary>
			private uint _lastSlaveSu;

			/// <summary>The last slave input. </summary>
			private bool _lastSlaveIsInput;

			/// <summary>The last slave su offset. </summary>
			private uint _lastSlaveSuOffset;

			/// <summary>The last pi slave su offset. </summary>
			private uint _lastPiSlaveSuOffset;

			/// <summary>Calculate the absolute bit offset of variable.</summary>
			/// <param name="variable">The variable.</param>
			/// <returns>The absolute bit offset.</returns>
			public uint CalcAbsoluteBitOffset(Variable variable)
			{
				// internal error
				if (Logger.InternalError.AssertArgument(variable != null, "OffsetCalculator.CalcAbsoluteBitOffset(): variable is null!"))
					return 0;

				// preconditions
				if (variable.Slave == null)
					return 0;

				// determine su
				uint su = 0;
				// A variable without a Pdo, or whose Pdo has no section, counts as section 0. The
				// queries in CalcAbsoluteBitOffsetOfSlaveSu use the same rule, so the cache key
				// and the lookup agree.
				if (variable.Pdo != null)
				{
					if (variable.Pdo.Su != null)
						su = variable.Pdo.Su.Value;
				}

				// re-calculate cache
				if (_lastSlave != variable.Slave || _lastSlaveIsInput != variable.IsInput || _lastSlaveSu != su)
				{
					// store or re-calculate cache
					_lastSlave = variable.Slave;
					_lastSlaveIsInput = variable.IsInput;
					_lastSlaveSu = su;
					// Both section starts must come from the same key. The subtraction below is
					// only meaningful when they describe the same slave, direction and section.
					_lastSlaveSuOffset = CalcAbsoluteBitOffsetOfSlaveSu(variable.Slave, variable.IsInput, su);
					_lastPiSlaveSuOffset = CalcAbsoluteBitOffsetOfPiSlaveSu(variable.Slave, variable.IsInput, su);
				}

				// calculate absolute bit offset
				return _lastPiSlaveSuOffset + variable.Offset - _lastSlaveSuOffset;
			}
		}
		#endregion helper classes
	}
}
