/*
 * Wraps the CoE (mailbox) part of one slave's configuration. Create is the only way to build an
 * instance, because the constructor is private, and it records which mailbox and CoE features the
 * slave configuration offers. Read copies the init commands and diagnosis messages into this
 * object and clears the cached offline object dictionary, which OdEntries rebuilds on its next
 * access. The add, edit, move and remove methods change the init command lists in SlaveConfig and
 * then call Slave.Device.UpdateDependencies. ExportOd writes a list of OD objects as XML, first
 * calling FillInDatatypes to define the data types those objects reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Xml;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
  /// <summary>
  /// CoE container class
  /// </summary>
  public class EcEniSlaveCoe
  {
    /// <summary>
    /// Returns the flags of a CoE OD entry.
    /// </summary>
    /// <param name="flags">flags</param>
    /// <returns>CoE OD flags</returns>
    public static List<ECoeOdFlags> ConvertFlags (EcEniCoeOdFlags flags)
    {
      // Assert returns true when the condition fails, so null flags give null, not an empty list;
      // callers must handle null as well as an empty list.
      if (Logger.InternalError.Assert (flags != null, "ConvertFlags: flags is null!")) return null;

      // The list order follows the checks below: PDO mapping flags first, then read and write
      // access per state, then backup and setting.
      List<ECoeOdFlags> flagsList = new List<ECoeOdFlags> ();

      if (flags.RxPdoMapping) flagsList.Add (ECoeOdFlags.ERxPdoMapping);
      if (flags.TxPdoMapping) flagsList.Add (ECoeOdFlags.ETxPdoMapping);

      // Each state's access value adds zero, one or two flags. For example, PreOpAccess =
      // EReadWrite passes both checks and adds EPreOpAccessRead and EPreOpAccessWrite, EReadOnly
      // adds only the read flag, and any other value adds nothing.
      if (flags.PreOpAccess == EcEniCoeOdAccessFlags.EReadOnly ||
           flags.PreOpAccess == EcEniCoeOdAccessFlags.EReadWrite)
        flagsList.Add (ECoeOdFlags.EPreOpAccessRead);
      if (flags.PreOpAccess == EcEniCoeOdAccessFlags.EWriteOnly ||
           flags.PreOpAccess == EcEniCoeOdAccessFlags.EReadWrite)
        flagsList.Add (ECoeOdFlags.EPreOpAccessWrite);

      if (flags.SafeOpAccess == EcEniCoeOdAccessFlags.EReadOnly ||
           flags.SafeOpAccess == EcEniCoeOdAccessFlags.EReadWrite)
        flagsList.Add (ECoeOdFlags.ESafeOpAccessRead);
      if (flags.SafeOpAccess == EcEniCoeOdAccessFlags.EWriteOnly ||
           flags.SafeOpAccess == EcEniCoeOdAccessFlags.EReadWrite)
        flagsList.Add (ECoeOdFlags.ESafeOpAccessWrite);

      if (flags.OpAccess == EcEniCoeOdAccessFlags.EReadOnly ||
           flags.OpAccess == EcEniCoeOdAccessFlags.EReadWrite)
        flagsList.Add (ECoeOdFlags.EOpAccessRead);
      if (flags.OpAccess == EcEniCoeOdAccessFlags.EWriteOnly ||
           flags.OpAccess == EcEniCoeOdAccessFlags.EReadWrite)
        flagsList.Add (ECoeOdFlags.EOpAccessWrite);

      // Backup and Setting are nullable here, and null counts the same as false.
      if (flags.Backup != null && (bool) flags.Backup)
        flagsList.Add (ECoeOdFlags.EBackup);

      if (flags.Setting != null && (bool) flags.Setting)
        flagsList.Add (ECoeOdFlags.ESetting);

      return flagsList;
    }

    /// <summary>
    /// Reads the initialization commands from the ecConfig.
    /// </summary>
    public void Read ()
    {
      // read init commands
      EcDependencyMailbox mailbox = Slave.SlaveConfig.Dependency.Mailbox;
      // With no dependency init commands, InitCmds keeps its earlier value: the empty list from
      // the constructor or the result of a previous Read.
      if (mailbox.CoE.CoEInitCommands != null)
      {
        List<InitCmd> initCmds = new List<InitCmd> ();

        foreach (EcDependencyCoEInitCommand initDep in mailbox.CoE.CoEInitCommands)
        {     
          // Dependency entries without Information are skipped, so InitCmds can be shorter than
          // the dependency list.
          if (initDep.Information != null)
          {
            EcInfoCoEInitCommand initInfo = initDep.Information;
            // The scalar fields are copied, so changing an InitCmd does not touch the
            // configuration until EditInitCmd writes it back. InfoCommandObject keeps the link to
            // the source object that the edit, move and remove methods use to find the command.
            InitCmd initCmd = new InitCmd ()
            {
              Fixed = initInfo.Fixed,
              CompleteAccess = initInfo.CompleteAccess,
              Ccs = initInfo.Ccs,
              Index = initInfo.Index,
              SubIndex = initInfo.SubIndex,
              Data = initInfo.Data,
              Comment = initInfo.Comment,
              InfoCommandObject = initInfo,
            };

            // The cast keeps the numeric value, so the two transition enums must number their
            // members alike for the mapping to hold.
            foreach (EcTransitionType t in initInfo.Transition)
              initCmd.Transition.Add ((EcEniSlaveInitCmd.ETransition) t);
           
            initCmds.Add (initCmd);
          }
        }
        // Exposed read-only: changes go through AddInitCmd and related methods, and a later Read
        // is needed for InitCmds to show them.
        InitCmds = initCmds.AsReadOnly ();
      }         

      // read diagnosis messages
      if (Slave.SlaveConfig.Information.FirstProfile != null && Slave.SlaveConfig.Information.FirstProfile.DiagMessages != null)
      {
        // Replaces DiagMessages with the profile's dictionary; without a profile or messages, the
        // earlier dictionary stays.
        DiagMessages = Slave.SlaveConfig.Information.FirstProfile.DiagMessages;
      }

      // reset offline OD
      _odEntries = null;
    }

    /// <summary>
    /// Retrieves the storage configuration object of EcInfoOd object from the EcEni (ecConfig.xml).
    /// </summary>
    /// <returns> a new EcInfoOd = storage configuration object; </returns>
    public EcInfoOd GetEcInfoOd ()
    {
      // Reads Settings.Profile and returns null when there is no profile.
      if (Slave.SlaveConfig.Settings.Profile == null) return null;
      return Slave.SlaveConfig.Settings.Profile.ObjectDictionary;
    }

    /// <summary>
    /// Reads the offline object dictionary.
    /// </summary>
    /// <returns>offline object dictionary entries</returns>
    private List<CoeOdEntry> ReadOfflineOd ()
    {
      // Never returns null: with no profile, no object dictionary or zero objects, the empty list
      // is returned and cached by OdEntries until Read clears it.
      List<CoeOdEntry> offlineEntries = new List<CoeOdEntry> ();

      if (Slave.SlaveConfig.Settings.Profile != null && Slave.SlaveConfig.Settings.Profile.ObjectDictionary != null &&
           Slave.SlaveConfig.Settings.Profile.ObjectDictionary.Objects.Count > 0)
      {
        // build offline OD
        EcEniCoeOdCreator odCreator = new EcEniCoeOdCreator (Slave);
        // A null result from the creator also ends in the empty list.
        EcEniCoeOd od = odCreator.CreateOd (false);

        // convert to C# wrapper entries
        if (od != null)
        {
          foreach (KeyValuePair<uint, EcEniCoeOdObject> objKvp in od.Objects)
          {
            // One CoeOdEntry per OD object and one CoeOdSubEntry per entry, in the enumeration
            // order of the creator's dictionaries.
            CoeOdEntry entry = new CoeOdEntry ()
            {
              Name = objKvp.Value.Name,
              Index = objKvp.Value.Index,
              BitSize = objKvp.Value.BitSize,
              DependOnSlot = objKvp.Value.DependOnSlot,
              DependOnSlotGroup = objKvp.Value.DependOnSlotGroup
            };

            foreach (KeyValuePair<uint, EcEniCoeOdEntry> subObjKvp in objKvp.Value.Entries)
            {
              EcEniCoeOdEntry subObj = subObjKvp.Value;
              // The display strings, unit, enum values and flags are worked out once here.
              // CoeOdObject keeps the source entry so the conversion methods on CoeOdSubEntry can
              // turn new values into strings or bytes later.
              CoeOdSubEntry subEntry = new CoeOdSubEntry ()
              {
                Name = subObj.Name,
                SubIndex = subObj.SubIndex,
                Value = EcTypeConverter.ConvertCoeOdEntry (subObj),
                Unit = UnitHelper.ConvertUnit(subObj.Unit),
                EnumValues = EcTypeConverter.ConvertEnumConstants (subObj),
                ValueAsString = EcTypeConverter.ConvertCoeOdEntryToString (subObj),
                Type = subObj.Value.Type,
                TypeAsString = EcTypeConverter.ConvertCoeOdEntryToType (subObj),
                Flags = ConvertFlags (subObj.Flags),
                FlagsAsString = subObj.Flags.ToString (),
                BitSize = subObj.BitSize,
                CoeOdObject = subObj
              };

              entry.SubEntries.Add (subEntry);
            }

            // Objects with no entries are still added, with an empty SubEntries list.
            offlineEntries.Add (entry);
          }
        }
      }

      return offlineEntries;
    }

    /// <summary>
    /// Add a new dependency object init command.
    /// </summary>
    /// <param name="initCmd">new init command</param>
    /// <returns>operation successful: true</returns>
    public bool AddInitCmd (InitCmd initCmd)
    {
      // New commands go into the Information mailbox list; if that list is null, nothing is added
      // and false is returned.
      List<EcInfoCoEInitCommand> cmds = Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands;
      if (cmds == null) return false;

      // already exists
      if (Slave.SlaveConfig.Dependency.Mailbox != null &&
           Slave.SlaveConfig.Dependency.Mailbox.CoE != null &&
           Slave.SlaveConfig.Dependency.Mailbox.CoE.CoEInitCommands != null &&
           Slave.SlaveConfig.Dependency.Mailbox.CoE.CoEInitCommands.Any (c => c.Information != null &&
                                                                               c.Information.Index == initCmd.Index &&
                                                                               c.Information.SubIndex == initCmd.SubIndex))
        return true;

      // Reached only when no dependency command with the same Index and SubIndex exists. A match
      // returns true without adding anything, so the result does not tell "added" apart from
      // "already present".
      EcInfoCoEInitCommand cmd = new EcInfoCoEInitCommand ();
      cmd.Fixed = initCmd.Fixed;
      cmd.Index = initCmd.Index;
      cmd.SubIndex = initCmd.SubIndex;
      cmd.Ccs = initCmd.Ccs;
      cmd.Data = initCmd.Data;
      cmd.Comment = initCmd.Comment;
      cmd.CompleteAccess = initCmd.CompleteAccess;
      // The transitions are cast back into the configuration's enum, the reverse of the cast in
      // Read.
      foreach (var t in initCmd.Transition)
        cmd.Transition.Add ((EcTransitionType) t);
      // New commands are appended at the end of the list.
      cmds.Add (cmd);

      // Called after each change to the list. InitCmds is not refreshed here.
      Slave.Device.UpdateDependencies ();

      return true;
    }

    /// <summary>
    /// Edits an dependency object init command.
    /// </summary>
    /// <param name="initCmd">init command</param>
    /// <returns>operation successful: true</returns>
    public bool EditInitCmd (InitCmd initCmd)
    {
      // The link is set by Read. An InitCmd built by the caller without InfoCommand fails with an
      // assertion and changes nothing.
      if (initCmd.InfoCommand == null)
      {
        // internal error
        Logger.InternalError.ShowAssertion ();
        return false;
      }
      // The referenced configuration object is edited in place. Unlike AddInitCmd, Fixed is not
      // copied.
      var cmd = initCmd.InfoCommand;

      cmd.Index = initCmd.Index;
      cmd.SubIndex = initCmd.SubIndex;
      cmd.Ccs = initCmd.Ccs;
      cmd.Data = initCmd.Data;
      cmd.Comment = initCmd.Comment;
      cmd.CompleteAccess = initCmd.CompleteAccess;
      // Clearing before refilling makes sure transitions removed from the InitCmd also disappear
      // from the stored command.
      cmd.Transition.Clear ();
      foreach (var t in initCmd.Transition)
        cmd.Transition.Add ((EcTransitionType) t);

      Slave.Device.UpdateDependencies ();

      return true;
    }

    /// <summary>
    /// Checks if initialization commands can be moved.
    /// </summary>
    /// <param name="initCmd">init command</param>
    /// <param name="step">if step is positive -> move down, negative -> move up</param>
    /// <returns>true: the init command can be moved</returns>
    public bool CanMoveInitCmd (InitCmd initCmd, int step)
    {
      // Returns false for a missing list, an unlinked InitCmd or a command not found in the list,
      // so the UI can disable the move.
      List<EcInfoCoEInitCommand> cmds = Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands;
      if (cmds == null) return false;

      if (initCmd.InfoCommand == null) return false;
      EcInfoCoEInitCommand cmd = initCmd.InfoCommand;
      // IndexOf looks up the object held by InfoCommand; -1 means it is not in this list.
      int idx = cmds.IndexOf (cmd);
      if (idx == -1) return false;

      // The target position must lie inside the list and must not hold a fixed command. For
      // example, in a list of 3 with idx 2 and step +1, the target is 3, which is not below 3, so
      // the result is false. With idx 1 and step -1, the move is allowed only if cmds[0] is not
      // fixed. Whether the moving command itself is fixed is not checked.
      return idx + step >= 0 && idx + step < cmds.Count && !cmds[idx + step].Fixed;
    }    

    /// <summary>
    /// Reorders the initialization commands in the given order.
    /// </summary>
    /// <param name="initCmds">init commands</param>
    /// <returns>operation successful: true</returns>
    public bool MoveInitCmds (IEnumerable<InitCmd> initCmds)
    {
      // The stored list becomes exactly the matched commands, in the order given. Commands not
      // named in initCmds are therefore dropped from the list.
      List<EcInfoCoEInitCommand> cmds = Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands;
      var newList = new List<EcInfoCoEInitCommand> ();
      // find item            
      foreach (InitCmd item in initCmds)
      {
        // A command matches on Index and SubIndex; a fixed command must also have an equal
        // Comment. The first match in the stored list wins.
        var cmd = cmds.FirstOrDefault (p => p.Index == item.Index && p.SubIndex == item.SubIndex && (!p.Fixed || p.Comment.Equals (item.Comment)));
        
        // Items without a match are skipped rather than reported.
        if (cmd != null)
        {
          newList.Add (cmd);
        }
      }

      // set new list
      Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands.Clear ();
      // The list is cleared and refilled in place, so the list object itself stays the same for
      // anyone holding it.
      Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands.AddRange (newList);
      // SlaveConfig.UpdateDependency runs before the device-wide update.
      Slave.SlaveConfig.UpdateDependency ();

      Slave.Device.UpdateDependencies ();

      return true;
    }

    /// <summary>
    /// Move an initialization command by a step.
    /// </summary>
    /// <param name="initCmd">init command</param>
    /// <param name="step">if step is positive -> move down, negative -> move up</param>
    /// <returns>operation successful: true</returns>
    public bool MoveInitCmd (InitCmd initCmd, int step)
    {
      // This method checks only the list bounds; the check on fixed neighbours is in
      // CanMoveInitCmd.
      List<EcInfoCoEInitCommand> cmds = Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands;
      if (cmds == null) return false;

      if (initCmd.InfoCommand == null) return false;
      EcInfoCoEInitCommand cmd = initCmd.InfoCommand;
      int idx = cmds.IndexOf (cmd);
      if (idx == -1) return false;

      // A target outside 0..Count-1 leaves the list unchanged and returns false.
      if (idx + step < 0 || idx + step >= cmds.Count) return false;

      // swap
      EcInfoCoEInitCommand tmp = cmds[idx];
      // Two positions are swapped, not shifted. For example, idx 1 and step -1 swaps positions 0
      // and 1, and a step of 2 exchanges two commands and leaves the one between them in place.
      cmds[idx] = cmds[idx + step];
      cmds[idx + step] = tmp;

      Slave.Device.UpdateDependencies ();

      return true;
    }

    /// <summary>
    /// Removes all initialization commands except fixed initialization commands.
    /// </summary>
    /// <returns>number of removed init commands</returns>
    public uint RemoveNonFixedInitCmds ()
    {
      // Without settings nothing is removed and the result is 0.
      EcConfigSlaveSettings cfg = Slave.SlaveConfig.Settings;
      if (cfg == null) return 0;

      // The removal itself is done by the settings object, which also returns the count.
      uint removed = Slave.SlaveConfig.Settings.RemoveNonFixedInitCmds ();
      // Dependencies are updated only when at least one command was removed.
      if (removed != 0)
      {
        Slave.Device.UpdateDependencies ();
        return removed;
      }
      // Here removed is 0.
      return removed;
    }

    /// <summary>
    /// Removes an initialization command.
    /// </summary>
    /// <param name="initCmd">init command</param>
    /// <returns>removal successful</returns>
    public bool RemoveInitCmd (InitCmd initCmd)
    {
      // The configuration object linked to the InitCmd decides what is removed; Index and SubIndex
      // are not used.
      EcInfoCoEInitCommand info = initCmd.InfoCommand;
      EcConfigSlaveSettings cfg = Slave.SlaveConfig.Settings;
      if (cfg == null) return false;

      // Dependencies are updated only after a removal succeeds; otherwise false is returned with
      // no side effect.
      if (cfg.RemoveCoEInitCommand (info))
      {
        Slave.Device.UpdateDependencies ();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Indicates if a init command has been generated - and is added
    /// automatically to the CoE init commands.
    /// </summary>
    /// <param name="initCmd">EcInfoCoEInitCommand object</param>
    /// <returns>true: is generated only</returns>
    public bool IsGeneratedOnlyInitCmd (InitCmd initCmd)
    {
      // There are two rules: MDP slaves with the CoE-init-command feature compare object identity
      // against the settings list, and all other slaves compare Index and SubIndex against the
      // Information list.
      List<EcInfoCoEInitCommand> cmds;

      // check if it is a MDP slave
      if (Slave.IsSupported(EcEniSlave.EFeature.EMdp) &&
        Slave.SlaveConfig.Settings.HasMdpFeature (EcConfigSlaveSettings.MdpFeatureFlag.EMdpCoeInitCmds))
      {
        // get the init commands
        cmds = Slave.SlaveConfig.Settings.CoEInitCommands;
        // A missing settings list means false, not "generated".
        if (cmds == null) return false;

        // get the CoE init command from the dependencies
        EcDependencyCoEInitCommand depInitItem =
          Slave.SlaveConfig.Dependency.Mailbox.CoE.CoEInitCommands.FirstOrDefault (c => c.Information != null &&
                                                                                        c.Information.Index == initCmd.Index &&
                                                                                        c.Information.SubIndex == initCmd.SubIndex);
        // A dependency command whose Information object is not in the settings list was produced
        // by generation, not stored. No matching dependency command at all gives false.
        if (depInitItem == null) return false;
        
        // if it is not contained in the settings init commands it is only generated
        return !cmds.Contains (depInitItem.Information);
      }

      // Non-MDP path: a command counts as generated only when no stored command has the same Index
      // and SubIndex.
      cmds = Slave.SlaveConfig.Information.Mailbox.CoE.CoEInitCommands;
      if (cmds == null) return false;

      // return:
      // true:it is generated only (automatically)
      // false: it is default or added by the user (manually)

      return !cmds.Any (i => i.Index == initCmd.Index && i.SubIndex == initCmd.SubIndex);
    }

    /// <summary>
    /// Indicates if the object will be generated by the CiA402 profile.
    /// </summary>
    /// <param name="index">index</param>
    /// <param name="subIndex">subIndex</param>
    /// <returns>true: the object will be generated by CiA402 profile</returns>
    public static bool IsGeneratedByCia402 (EcEniSlave slave, uint index, uint subIndex)
    {
      // A null slave reports false after the assertion.
      if (Logger.InternalError.AssertArgument (slave != null, "EcEniSlaveCoe.IsGeneratedByCia402: slave is null!")) return false;

      // Only the first profile is checked; other profiles of the slave are not considered.
      EcInfoProfile profile = slave.SlaveConfig.Information.Configuration.Information.FirstProfile;
      // Any profile other than CiA402, or none, means nothing is generated here.
      if (profile == null || profile.ProfileId != EcInfoProfileId.ECia402) return false;

      // return:
      // true: the init command is generated by the CiA402 profile

      if (index == 0x60C2)
      {
        // Only sub indices 1 and 2 of 0x60C2 count. For example, (0x60C2, 2) gives true, (0x60C2,
        // 3) gives false, and (0x6040, 1) gives false.
        if (subIndex == 1) return true;
        if (subIndex == 2) return true;
      }
      return false;
    }

    /// <summary>
    /// CoE OD index
    /// </summary>
    internal class OdIndex
    {
      /// <summary>
      /// Name
      /// </summary>
      public string Name { get; set; }

      /// <summary>
      /// OD index
      /// </summary>
      public uint Index { get; set; }

      /// <summary>
      /// The name comes from GetName with element count 0, the same call used for simple types
      /// elsewhere.
      /// </summary>
      private static OdIndex CreateOdIndex (EcEniCoeOdDataType type, uint odIndex)
      {
        // A new instance each time; nothing is cached.
        return new OdIndex () { Name = EcEniCoeOdDataTypeHelper.GetName (type, 0), Index = odIndex };
      }

      /// <summary>
      /// Returns all CoE OD index.
      /// </summary>
      /// <returns>collection with the OD index</returns>
      public static List<OdIndex> CoeGenOdIndexOfDataTypes ()
      {
        // Each data type is paired with the fixed index written here. The list keeps this written
        // order and is not sorted by index. EBit, which appears in OdDataType's defaults, is not
        // in this list.
        List<OdIndex> indices = new List<OdIndex>
        {        
          CreateOdIndex (EcEniCoeOdDataType.EBoolean, (uint)0x01),
          CreateOdIndex (EcEniCoeOdDataType.EByte, (uint)0x1e),
          CreateOdIndex (EcEniCoeOdDataType.EWord, (uint)0x1f),
          CreateOdIndex (EcEniCoeOdDataType.EDword, (uint)0x20),        
          CreateOdIndex (EcEniCoeOdDataType.EBit1, (uint)0x30),
          CreateOdIndex (EcEniCoeOdDataType.EBit2, (uint)0x31),
          CreateOdIndex (EcEniCoeOdDataType.EBit3, (uint)0x32),
          CreateOdIndex (EcEniCoeOdDataType.EBit4, (uint)0x33),
          CreateOdIndex (EcEniCoeOdDataType.EBit5, (uint)0x34),
          CreateOdIndex (EcEniCoeOdDataType.EBit6, (uint)0x35),
          CreateOdIndex (EcEniCoeOdDataType.EBit7, (uint)0x36),
          CreateOdIndex (EcEniCoeOdDataType.EBit8, (uint)0x37),
          CreateOdIndex (EcEniCoeOdDataType.EBitArr8, (uint)0x2d),
          CreateOdIndex (EcEniCoeOdDataType.EBitArr16, (uint)0x2e),
          CreateOdIndex (EcEniCoeOdDataType.EBitArr32, (uint)0x2f),
          CreateOdIndex (EcEniCoeOdDataType.EInteger8, (uint)0x02),
          CreateOdIndex (EcEniCoeOdDataType.EInteger16, (uint)0x03),
          CreateOdIndex (EcEniCoeOdDataType.EInteger24, (uint)0x10),
          CreateOdIndex (EcEniCoeOdDataType.EInteger32, (uint)0x04),
          CreateOdIndex (EcEniCoeOdDataType.EInteger40, (uint)0x12),
          CreateOdIndex (EcEniCoeOdDataType.EInteger48, (uint)0x13),
          CreateOdIndex (EcEniCoeOdDataType.EInteger56, (uint)0x14),
          CreateOdIndex (EcEniCoeOdDataType.EInteger64, (uint)0x15),
          CreateOdIndex (EcEniCoeOdDataType.EUnsigned8, (uint)0x05),
          CreateOdIndex (EcEniCoeOdDataType.EUnsigned16, (uint)0x06),
          CreateOdIndex (EcEniCoeOdDataType.EUnsigned24, (uint)0x16),
          CreateOdIndex (EcEniCoeOdDataType.EUnsigned32, (uint)0x07),
          CreateOdIndex (EcEniCoeOdDataType.EUnsigned40, (uint)0x18),
          CreateOdIndex (EcEniCoeOdDataType.EUnsigned48, (uint)0x19),
          CreateOdIndex (EcEniCoeOdDataType.EUnsigned56, (uint)0x1a),
          CreateOdIndex (EcEniCoeOdDataType.EUnsigned64, (uint)0x1b),
          CreateOdIndex (EcEniCoeOdDataType.EReal32, (uint)0x08),
          CreateOdIndex (EcEniCoeOdDataType.EReal64, (uint)0x11),
          CreateOdIndex (EcEniCoeOdDataType.EVisibleString, (uint)0x09),
          CreateOdIndex (EcEniCoeOdDataType.EOctetString, (uint)0x0a),
          CreateOdIndex (EcEniCoeOdDataType.EUnicodeString, (uint)0x0b),
          CreateOdIndex (EcEniCoeOdDataType.ETimeOfDay, (uint)0x0c),
          CreateOdIndex (EcEniCoeOdDataType.ETimeDifference, (uint)0x0d),                 
          CreateOdIndex (EcEniCoeOdDataType.EArrayOfInteger16, (uint)0x260),
          CreateOdIndex (EcEniCoeOdDataType.EArrayOfInteger8, (uint)0x261),
          CreateOdIndex (EcEniCoeOdDataType.EArrayOfInteger32, (uint)0x262),
          CreateOdIndex (EcEniCoeOdDataType.EArrayOfUnsigned32, (uint)0x263)                     
        };

        // The caller gets a fresh list and may change it freely.
        return indices;
      }
    }

    /// <summary>
    /// CoE OD data type
    /// </summary>
    public class OdDataType
    {
      /// <summary>
      /// DataType name
      /// </summary>
      public string Name { get; set; }

      /// <summary>
      /// Bits size
      /// </summary>
      public uint BitSize { get; set; }

      /// <summary>
      /// Returning Name lets lists and combo boxes show the type name directly.
      /// </summary>
      public override string ToString ()
      {
        return Name;
      }

      /// <summary>
      /// Used for types whose name needs no element count.
      /// </summary>
      private static OdDataType CreateDataTypeSimple (EcEniCoeOdDataType type, uint bitSize)
      {
        return new OdDataType () { Name = EcEniCoeOdDataTypeHelper.GetName (type, 0), BitSize = bitSize };
      }

      /// <summary>
      /// elemCnt is passed to GetName so string types get a name that includes their length; the
      /// bit size is given separately, not derived from elemCnt.
      /// </summary>
      private static OdDataType CreateDataTypeArray (EcEniCoeOdDataType type, int elemCnt, uint bitSize)
      {
        return new OdDataType () { Name = EcEniCoeOdDataTypeHelper.GetName (type, elemCnt), BitSize = bitSize };
      }

      /// <summary>
      /// Used when the slave has no offline object dictionary. Each bit size is the value written
      /// beside it, for example 48 for ETimeOfDay and 528 for a 32-element unicode string.
      /// </summary>
      public static List<OdDataType> BuildListWithDefaultDataTypes()
      {
        List<OdDataType> datatypes = new List<OdDataType>
        {
          CreateDataTypeSimple (EcEniCoeOdDataType.EBoolean, 1),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit, 1),
          CreateDataTypeSimple (EcEniCoeOdDataType.EByte, 8),
          CreateDataTypeSimple (EcEniCoeOdDataType.EWord, 16),
          CreateDataTypeSimple (EcEniCoeOdDataType.EDword, 32),       
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit1, 1),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit2, 2),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit3, 3),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit4, 4),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit5, 5),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit6, 6),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit7, 7),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBit8, 8),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBitArr8, 8),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBitArr16, 16),
          CreateDataTypeSimple (EcEniCoeOdDataType.EBitArr32, 32),
          CreateDataTypeSimple (EcEniCoeOdDataType.EInteger8, 8),
          CreateDataTypeSimple (EcEniCoeOdDataType.EInteger16, 16),
          CreateDataTypeSimple (EcEniCoeOdDataType.EInteger24, 24),
          CreateDataTypeSimple (EcEniCoeOdDataType.EInteger32, 32),
          CreateDataTypeSimple (EcEniCoeOdDataType.EInteger40, 40),
          CreateDataTypeSimple (EcEniCoeOdDataType.EInteger48, 48),
          CreateDataTypeSimple (EcEniCoeOdDataType.EInteger56, 56),
          CreateDataTypeSimple (EcEniCoeOdDataType.EInteger64, 64),
          CreateDataTypeSimple (EcEniCoeOdDataType.EUnsigned8, 8),
          CreateDataTypeSimple (EcEniCoeOdDataType.EUnsigned16, 16),
          CreateDataTypeSimple (EcEniCoeOdDataType.EUnsigned24, 24),
          CreateDataTypeSimple (EcEniCoeOdDataType.EUnsigned32, 32),
          CreateDataTypeSimple (EcEniCoeOdDataType.EUnsigned40, 40),
          CreateDataTypeSimple (EcEniCoeOdDataType.EUnsigned48, 48),
          CreateDataTypeSimple (EcEniCoeOdDataType.EUnsigned56, 56),
          CreateDataTypeSimple (EcEniCoeOdDataType.EUnsigned64, 64),
          CreateDataTypeSimple (EcEniCoeOdDataType.EReal32, 32),
          CreateDataTypeSimple (EcEniCoeOdDataType.EReal64, 64),
          CreateDataTypeSimple (EcEniCoeOdDataType.ETimeOfDay, 48),
          CreateDataTypeSimple (EcEniCoeOdDataType.ETimeDifference, 48),        
          CreateDataTypeArray (EcEniCoeOdDataType.EVisibleString, 2, 24),
          CreateDataTypeArray (EcEniCoeOdDataType.EVisibleString, 8, 72),
          CreateDataTypeArray (EcEniCoeOdDataType.EOctetString, 2, 24),
          CreateDataTypeArray (EcEniCoeOdDataType.EOctetString, 8, 72),
          CreateDataTypeArray (EcEniCoeOdDataType.EUnicodeString, 2, 48),
          CreateDataTypeArray (EcEniCoeOdDataType.EUnicodeString, 8, 144),
          CreateDataTypeArray (EcEniCoeOdDataType.EUnicodeString, 16, 272),
          CreateDataTypeArray (EcEniCoeOdDataType.EUnicodeString, 32, 528)
        };

        return datatypes;
      }

      /// <summary>
      /// Each key of the map becomes a Name and each value supplies BitSize. The order follows the
      /// map's enumeration, and nothing from the default list is merged in.
      /// </summary>
      internal static List<OdDataType> BuildDataTypesInternal(EcInfoOdDataTypeMap datatypeMap)
      {
        List<OdDataType> ret = new List<OdDataType> ();

        foreach (OdDataType datatype in datatypeMap.Select (
        (KeyValuePair<string, EcInfoOdDataType> item) => 
        { 
          // Only the name and bit size are taken from each map entry.
          return new OdDataType () { Name = item.Key, BitSize = item.Value.BitSize }; }))
        {
          ret.Add (datatype);
        }

        return ret;
      }
    }

    /// <summary>
    /// List of OD Datatypes of a slave. Includes default data types, set by the CiA402 profile and set by
    /// slave itself.
    /// </summary>
    /// <param name="slave">slave object</param>
    /// <returns>List with the OD data types</returns>
    public static List<OdDataType> CoeGenOdDataTypes (EcEniSlave slave)
    {
      // A null slave yields null after the assertion.
      if (Logger.InternalError.AssertArgument (slave != null, "CoeGenOdDataTypes: slave is null!"))
        return null;

      // Reads Settings.Profile, the same source ReadOfflineOd uses.
      EcInfoProfile cfg = slave.SlaveConfig.Settings.Profile;
      if (cfg == null || cfg.ObjectDictionary == null)
      {
        // The defaults are returned only without a profile or dictionary; otherwise only the types
        // read from the XML dictionary are returned, not merged with the defaults.
        return OdDataType.BuildListWithDefaultDataTypes ();
      }

      // datatypes read from XML file
      return OdDataType.BuildDataTypesInternal (cfg.ObjectDictionary.DataTypes);
    }

    /// <summary>
    /// Exports the offline object dictionary.
    /// </summary>
    /// <param name="odEntries">object dictionary entries</param>
    /// <param name="filename">output file name</param>
    public void ExportOd (List<EcEniCoeOdObject> odEntries, string filename)
    {
      // A fresh dictionary is filled here; nothing from the slave's own configuration is reused.
      EcInfoOd od = new EcInfoOd();

      // fill each datatype (default datatypes are not filled in: 
      // user needs to export datatypes of extra entries or arrays)
      FillInDatatypes (odEntries, od);

      // Each object is first described from its first entry, then reworked below if it turns out
      // to be complex or an array.
      foreach (EcEniCoeOdObject entry in odEntries)
      {
        // The object is built against od, whose DataTypes were filled in just before.
        EcInfoOdObject obj = new EcInfoOdObject (od);

        // only fill in necessary entries    
        obj.Index = entry.Index;
        // Only the index, name, default data, type name, bit size and flags are written; other
        // object details are left out.
        obj.Name = entry.Name;
        obj.Info = new EcInfoOdObjectInfo ();
        obj.Info.DefaultData = entry.Entries.Count > 0 ? entry.Entries[0].Value.RawValue : null;
        // The byte count passed to GetName is BitSize / 8 with integer division, for example 16
        // bits gives 2.
        obj.TypeName = entry.Entries.Count > 0 ? EcEniCoeOdDataTypeHelper.GetName(entry.Entries[0].Value.Type, (int)entry.Entries[0].BitSize / 8) : null;
        obj.BitSize = entry.Entries.Count > 0 ? entry.Entries[0].BitSize : 0;
        // Access flags come from the first entry only.
        obj.Flags = EcEniCoeOdCreator.MapAccessRestrictions(entry.Entries[0].Flags);

        // Single-entry objects are added right away under their index; single entries named
        // SubIndex… then also pass the complex check below.
        if (entry.Entries.Count == 1) // then a simple or extra datatype, for an extra datatype the name is changed
        {
          od.Objects.Add (obj.Index, obj); // it might happen that some datatypes are overwritten: e.g. some eni files contain modified default datatypes
        }

        // Complex means more than one entry, or a first entry named "SubIndex…"; such objects get
        // a generated structure type.
        if (entry.Entries.Count > 1 || entry.Entries[0].Name.StartsWith("SubIndex"))// then a complex datatype or array
        {                    
          // Complex objects carry their values per sub item instead of on the object.
          obj.Info.DefaultData = null; // it is not filled in, when a complex or array datatype
          // Starts at 8 bits, matching the 8-bit start used by FillInDatatypes for the same
          // structure.
          obj.BitSize = 8;
          // The type name is "DT" plus the index in upper-case hex, for example 0x1C12 gives
          // "DT1C12", the name FillInDatatypes gives the complex type.
          obj.TypeName = "DT" + obj.Index.ToString ("x").ToUpper ();          

          foreach (var subEntry in entry.Entries)
          {
            EcInfoOdSubItem item = new EcInfoOdSubItem (obj.Info);
            item.Name = subEntry.Value.Name;
            item.Info = new EcInfoOdObjectInfo ();
            item.Info.DefaultData = subEntry.Value.Value.RawValue;
            
            // BIT types are counted from their name via BitBitSize rather than from their stored
            // BitSize.
            if (!EcEniCoeOdDataTypeHelper.GetName (subEntry.Value.Value.Type, 0).StartsWith ("BIT"))
            {
              obj.BitSize += subEntry.Value.BitSize;
            }
            else
            {
              // For example, an object with a UINT entry of 16 bits and a BIT3 entry sums to 8 +
              // 16 + 3 = 27 bits before alignment.
              obj.BitSize += BitBitSize (EcEniCoeOdDataTypeHelper.GetName (subEntry.Value.Value.Type, 0));
            }            

            obj.Info.SubItems.Add (item);
          }

          // ByteAlignUp is applied to the summed size before the comparison below, so equal
          // layouts compare equal.
          obj.BitSize = EcDependencyProcessImage.ByteAlignUp (obj.BitSize);

          // check that the array datatype is not already used
          int hit = 0;
          // Looks for an already exported object with the same layout so both can share one type
          // name.
          foreach (var compareObj in od.Objects.Values)
          {
            if (compareObj.Info != null)
            {
              // Candidates need the same aligned bit size and the same number of sub items.
              if (compareObj.BitSize == obj.BitSize && compareObj.Info.SubItems.Count == obj.Info.SubItems.Count)
              {
                // The first four characters of the two type names must match, for example "DT1C"
                // for "DT1C12" and "DT1C13".
                if (obj.TypeName[0] == compareObj.TypeName[0] && obj.TypeName[1] == compareObj.TypeName[1] && 
                    obj.TypeName[2] == compareObj.TypeName[2] && obj.TypeName[3] == compareObj.TypeName[3])
                {
                  // Sub item names are compared in order, and counting stops at the first
                  // difference.
                  for (int i = 0; i < compareObj.Info.SubItems.Count; i++)
                  {
                    if (compareObj.Info.SubItems[i].Name == obj.Info.SubItems[i].Name)
                    {
                      hit++;
                    }
                    else
                    {
                      break;
                    }
                  }

                  // Only a full name match reuses the other object's type name and removes this
                  // object's own type, so the type is not defined twice.
                  if (hit == compareObj.Info.SubItems.Count)
                  {
                    if (entry.Entries.Count != 1 || !entry.Entries[0].Name.StartsWith("SubIndex"))
                    {
                      RemoveDatatypeEntry (od, obj.TypeName); // prevents a double definition in the structure                    
                      obj.TypeName = compareObj.TypeName;
                    }
                  }

                  // The search ends at the first candidate whose prefix matches, whether its names
                  // matched or not.
                  break;
                }
              }
            }

          }


          if (!od.Objects.ContainsKey (obj.Index))
          {
            od.Objects.Add (obj.Index, obj);
          }
        }
        else // similar to simple datatype
        {          
          // A simple object without default data is written without an Info element.
          if (obj.Info.DefaultData == null)
          {
            obj.Info = null;
          }
        }
      }

      // save XML    
      using (XmlWriter writer = XmlWriter.Create (filename, new XmlWriterSettings () { Indent = true, IndentChars = "   " } ))
      {
        // The writer indents with three spaces, and the using block closes the file even when
        // serialization throws; file errors are passed to the caller.
        writer.WriteStartDocument ();
        // The whole dictionary, data types included, is written by the dictionary's own
        // serializer.
        od.SerializeToXml (writer);
        writer.WriteEndDocument ();
      }
    }

    /// <summary>
    /// Fills in the referenced datatypes. These datatypes need to be defined too, in the EtherCAT topology (TwinCAT-3 or TwinCAT-2). Default datatypes are not considered.
    /// </summary>
    /// <param name="odEntries"></param>
    /// <param name="od"></param>
    private void FillInDatatypes (List<EcEniCoeOdObject> odEntries, EcInfoOd od)
    {
      // The counter is declared outside the loop, so sub item keys keep rising across all objects;
      // for example, a first object with three entries uses keys 1 to 3 and the next starts at 4.
      uint subindex = 0;
      foreach (EcEniCoeOdObject odEntry in odEntries)
      {  
        // Reset for each object, so enum type names only need to be unique within one object.
        int enumIndextext = 0; 
      
        // Enum entries also take this path, even in single-entry objects, so each one gets its own
        // enum type.
        if (odEntry.Entries.Count > 1 || odEntry.Entries[0].Name.StartsWith ("SubIndex")
          || odEntry.Entries[0].CoeOdEnumDescription != null)// then a complex datatype, array datatype or enum datatype
        {          
          // subCount is the position of the entry inside this object and selects the offset rule
          // below.
          int subCount = 0;
          // Running bit offset used to place the third and later entries.
          uint curBitOffs = 0;
          EcInfoOdDataTypeComplex complexType = new EcInfoOdDataTypeComplex (od);
          // Same "DT" plus upper-case hex index naming as ExportOd uses, so the objects can refer
          // to this type.
          complexType.Name = "DT" + odEntry.Index.ToString ("x").ToUpper ();          

          // build item bit size: sum up all subentries
          EcInfoOdDataTypeComplex type = complexType;
          // For example, entries of UINT (16 bits) plus two BIT2 give 8 + 16 + 2 + 2 = 28 bits
          // before ByteAlignUp.
          uint itemBitSize = 8; // excluding Complete Access entry!
          foreach (var item in odEntry.Entries.Values)
          {            
            if (!EcEniCoeOdDataTypeHelper.GetName (item.Value.Type, 0).StartsWith ("BIT"))
              itemBitSize += item.BitSize;
            else
              itemBitSize += BitBitSize (EcEniCoeOdDataTypeHelper.GetName (item.Value.Type, 0));
          }
          // The aligned size becomes the complex type's BitSize at the end of the loop.
          itemBitSize = EcDependencyProcessImage.ByteAlignUp (itemBitSize);

          // register sub items;
          foreach (var item in odEntry.Entries.Values)
          {
            // add new data type

            EcInfoOdDataTypeSimple dataType = new EcInfoOdDataTypeSimple (od);
            // A simple type is prepared for each entry but added only when its name is new.
            dataType.BitSize = item.BitSize;
            // The name includes the byte count from BitSize / 8, so string types of different
            // lengths get different names.
            dataType.Name = EcEniCoeOdDataTypeHelper.GetName (item.Value.Type, (int)item.BitSize / 8);

            // skip if it is already added
            if (!od.DataTypes.Keys.Contains (EcEniCoeOdDataTypeHelper.GetName (item.Value.Type, (int)item.BitSize / 8)))
            {

              // Types named "Unknown" are not defined at all, and ARRAY types are built by
              // GetArray instead.
              if (dataType.Name != "Unknown" && !dataType.Name.StartsWith ("ARRAY"))
              {                
                od.DataTypes.Add (EcEniCoeOdDataTypeHelper.GetName (item.Value.Type, (int)item.BitSize / 8), dataType);
              }
              else if (dataType.Name.StartsWith ("ARRAY")) // add array datatype
              {                
                // GetArray gives the element count, base type and total size of the array.
                EcInfoOdDataTypeArray arrayType = GetArray (item, od);
                if (!od.DataTypes.Keys.Contains (arrayType.Name))
                {                  
                  od.DataTypes.Add (arrayType.Name, arrayType);
                }

                // also add the basetype
                dataType.Name = arrayType.BaseTypeName;
                // The base type's size is the total size divided by the element count; for
                // example, a unicode string of 64 bits has 4 elements, so UINT gets 16 bits.
                dataType.BitSize = arrayType.BitSize / arrayType.Dim[0].Elements;
                if (!od.DataTypes.Keys.Contains (dataType.Name))
                {                   
                  od.DataTypes.Add (dataType.Name, dataType);
                }
              }
            }

            // add to complex data type
            subindex++;
            // Each entry becomes a sub item of the complex type, keyed by the running subindex.
            EcInfoOdDataTypeSubItem newitem = new EcInfoOdDataTypeSubItem (type);
            newitem.TypeName = EcEniCoeOdDataTypeHelper.GetName (item.Value.Type, (int)item.BitSize / 8);
            newitem.Flags = new EcInfoOdFlags ();
            newitem.Name = item.Name;
            newitem.SubIndex = item.SubIndex;
            // BitSize may be replaced below for BIT types or the "Elements" array item.
            newitem.BitSize = item.BitSize;

            // Enum types are named "DT080" + counter + "EN" + bit size, with an extra 0 for sizes
            // up to 9. For example, the first 8-bit enum gives "DT0800EN08" and the second, 16-bit
            // one gives "DT0801EN16".
            if (item.CoeOdEnumDescription != null) // then an Enum datatype
            {         
              if (newitem.BitSize <= 9)
              {
                newitem.TypeName = "DT080" + enumIndextext + "EN0" + newitem.BitSize;
              }
              else
              {
                newitem.TypeName = "DT080" + enumIndextext + "EN" + newitem.BitSize;
              }

              // Counting per enum entry gives each of them its own type name, as each may have a
              // different type or name.
              enumIndextext += 1; // counter is needed since only one ENUM datatype is created for the entries: it might have different datatypes and names

              EcInfoOdDataTypeEnum edt = new EcInfoOdDataTypeEnum (od);
              // The base type comes from the object's first entry, while the bit size is this
              // entry's.
              edt.BaseTypeName = EcEniCoeOdDataTypeHelper.GetName (odEntry.Entries[0].Value.Type, (int)item.BitSize / 8);
              edt.BitSize = item.BitSize;
              edt.Name = newitem.TypeName;

              // add constants of the enum
              int con_enum = 0;
              // Constants are numbered 0, 1, 2 … by their position, not by values stored in the
              // constants.
              foreach (EcEniCoeOdEnumConstant constant in item.CoeOdEnumDescription.Constants)
              {
                EcInfoOdDataTypeEnumConstant newEnumConstant = new EcInfoOdDataTypeEnumConstant ();
                newEnumConstant.Text = constant.Name;
                newEnumConstant.Enum = con_enum;
                edt.Constants.Add (newEnumConstant);
                con_enum += 1;
              }

              // add enum datatype
              if (!od.DataTypes.Keys.Contains (newitem.TypeName))
              {
                // An enum type already defined under this name is kept, not replaced.
                od.DataTypes.Add (newitem.TypeName, edt);
              }
                
              // if there are multiple entries, then an offset is calculated
              if (subCount == 1)
              {
                // The first entry (subCount 0) gets no offset here, the second is placed at 16,
                // and later ones follow one after another without byte alignment.
                newitem.BitOffs = 16; // first entry takes always 16 bits
                curBitOffs = newitem.BitOffs + newitem.BitSize;
              }
              else if (subCount > 1)
              {
                newitem.BitOffs = curBitOffs;
                curBitOffs += newitem.BitSize;
              }

              // The key check keeps the first sub item written under a subindex.
              if (!type.SubItems.Keys.Contains (subindex))
                type.SubItems.Add (subindex, newitem);
            }
            // Exceptions: The following entries have a static layout
            else if (type.Name.Equals ("DT1C12") || type.Name.Equals ("DT1C00") || type.Name.Equals ("DT1011") || type.Name.Equals ("DTF010") || type.Name.Equals ("DT1C13"))
            {
              // exceptions:
              //DT1C12    0x1C12    RxPDO Assign    
              //First item => ARRAY [0..1]
              //Second item => UINT, no offset since it is fixed
              //Third item => ARRAY [1..x], "Elements"
              //Last item => x = 4 entries
              //DT1C00	0x1C00	Sync Mannager Communication Type	
              //First item => ARRAY [0..4], 
              //Second item => USINT, no offset since it is fixed
              //Third item => ARRAY [1..x], "Elements"
              //Last item => x = 4 entries
              //DT1011	0x1011	Restore Default Parameters
              //DTF010    0xF010    Module Profile List              
              //DT1C13    0x1C13    TxPDO Assign

              if (subCount == 0)
              {
                // For these static layouts, the first entry is kept as it is.
                if (!type.SubItems.Keys.Contains (subindex))
                  type.SubItems.Add (subindex, newitem);
              }

              // The second entry is replaced by one "Elements" array item covering all remaining
              // entries; the third and later entries are not added as sub items.
              if (subCount == 1)
              {
                // add array structure
                EcInfoOdDataTypeArrayInfo arrayInfo = new EcInfoOdDataTypeArrayInfo ();
                // Elements is the entry count minus the first entry; for example, 5 entries give 4
                // elements starting at LBound 1.
                arrayInfo.Elements = (uint)odEntry.Entries.Count - 1;
                arrayInfo.LBound = 1;

                EcInfoOdDataTypeArray arrayType = new EcInfoOdDataTypeArray (od);
                arrayType.BaseTypeName = EcEniCoeOdDataTypeHelper.GetName (item.Value.Type, 0);
                // For example, with itemBitSize 80 and a first entry of 16 bits, the array gets 80
                // - 8 - 16 = 56 bits.
                arrayType.BitSize = itemBitSize - 8 - odEntry.Entries[0].BitSize;
                arrayType.Name = "DT" + odEntry.Index.ToString ("x").ToUpper () + "ARR";
                arrayType.Dim[0] = arrayInfo;

                newitem.SubIndex = null;
                newitem.Name = "Elements";
                // The array starts right after the 8-bit start and the first entry.
                newitem.BitOffs = 8 + odEntry.Entries[0].BitSize;
                newitem.TypeName = "DT" + odEntry.Index.ToString ("x").ToUpper () + "ARR";
                newitem.BitSize = itemBitSize - 8 - odEntry.Entries[0].BitSize;
                
                if (!type.SubItems.Keys.Contains (subindex))
                  type.SubItems.Add (subindex, newitem);
                if (!od.DataTypes.Keys.Contains (arrayType.Name))
                {
                  od.DataTypes.Add (arrayType.Name, arrayType);
                }
              }
            }
            else
            {
              // if there are multiple entries, then an offset is calculated
              if (subCount == 1)
              {
                // The second entry is placed at bit 16; the first entry gets no offset.
                newitem.BitOffs = 16; // first entry takes always 16 bits

                // BIT types take their size from the name, so the next offset uses that size.
                if (!newitem.TypeName.StartsWith ("BIT"))
                {
                  curBitOffs = newitem.BitOffs + newitem.BitSize;
                }
                else // if bits, then offset handled special
                {
                  newitem.BitSize = BitBitSize (newitem.TypeName);
                  curBitOffs = newitem.BitOffs + newitem.BitSize;
                }
              }
              else if (subCount > 1)
              {
                // Byte-aligned offsets and BOOL or BIT items are placed at the current offset;
                // anything else is first moved up to the next byte boundary.
                if (curBitOffs % 8 == 0 || newitem.TypeName == "BOOL" || newitem.TypeName.StartsWith("BIT"))
                {
                  newitem.BitOffs = curBitOffs;  
                
                  if (!newitem.TypeName.StartsWith ("BIT"))
                  {
                    curBitOffs = newitem.BitOffs + newitem.BitSize;
                  }
                  else // if bits, then offset handled special
                  {
                    newitem.BitSize = BitBitSize (newitem.TypeName);
                    curBitOffs = newitem.BitOffs + newitem.BitSize;
                  }
                }
                else
                {
                  // For example, curBitOffs 18 has remainder 2, so 6 is added and the item starts
                  // at bit 24.
                  curBitOffs += (8 - (curBitOffs % 8));
                  newitem.BitOffs = curBitOffs;
                   
                  if (!newitem.TypeName.StartsWith ("BIT"))
                  {
                    curBitOffs = newitem.BitOffs + newitem.BitSize;
                  }
                  else // if bits, then offset handled special
                  {
                    newitem.BitSize = BitBitSize (newitem.TypeName);
                    curBitOffs = newitem.BitOffs + newitem.BitSize;
                  }
                }            
              }

              if (!type.SubItems.Keys.Contains (subindex))
                type.SubItems.Add (subindex, newitem);
            }

            newitem.Flags = EcEniCoeOdCreator.MapAccessRestrictions(item.Flags);

            // Incremented after placement, so the offset rules above see the entry's position
            // before it.
            subCount += 1;
          }

          // add complex bit size
          type.BitSize = itemBitSize;

          // A complex type already defined under this name is kept.
          if (!od.DataTypes.Keys.Contains (type.Name))
          {
            od.DataTypes.Add (type.Name, type);
          }
        }   
        else // add a supported simple datatype.
        {
          // Simple single-entry objects just get their scalar type defined once.
          EcInfoOdDataTypeSimple dataType = new EcInfoOdDataTypeSimple (od);
          dataType.Name = odEntry.Entries.Count > 0 ? EcEniCoeOdDataTypeHelper.GetName (odEntry.Entries[0].Value.Type, (int)odEntry.Entries[0].BitSize / 8) : null;
          dataType.BitSize = odEntry.Entries.Count > 0 ? odEntry.Entries[0].BitSize : 0;

          // skip if it is already added
          if (!od.DataTypes.Keys.Contains (dataType.Name))
          {           
            // Types already defined under the same name are skipped, so the first definition wins.
            od.DataTypes.Add (dataType.Name, dataType);
          }     
        }
      }  
    }

    /// <summary>
    /// Only octet strings, unicode strings and four array types are described; for any other type
    /// the method returns null.
    /// </summary>
    private EcInfoOdDataTypeArray GetArray (EcEniCoeOdEntry entry, EcInfoOd od)
    {
      if (entry.Value.Type == EcEniCoeOdDataType.EOctetString)
      {
        EcInfoOdDataTypeArrayInfo arrayType = new EcInfoOdDataTypeArrayInfo ();
        // One BYTE element per 8 bits, counted from LBound 0; for example, 64 bits give 8
        // elements.
        arrayType.Elements = entry.BitSize / 8;
        arrayType.LBound = 0;
        EcInfoOdDataTypeArray arArray = new EcInfoOdDataTypeArray (od);
        arArray.BaseTypeName = "BYTE";
        arArray.BitSize = entry.BitSize;
        arArray.Name = EcEniCoeOdDataTypeHelper.GetName (entry.Value.Type, (int)entry.BitSize / 8);
        arArray.Dim[0] = arrayType;
        return arArray;
      }
      else if (entry.Value.Type == EcEniCoeOdDataType.EUnicodeString)
      {
        EcInfoOdDataTypeArrayInfo arrayType = new EcInfoOdDataTypeArrayInfo ();
        // One 16-bit UINT element per character; for example, 64 bits give 4 elements.
        arrayType.Elements = entry.BitSize / 16;
        arrayType.LBound = 0;
        EcInfoOdDataTypeArray arArray = new EcInfoOdDataTypeArray (od);
        arArray.BaseTypeName = "UINT";
        arArray.BitSize = entry.BitSize;
        arArray.Name = EcEniCoeOdDataTypeHelper.GetName (entry.Value.Type, (int)entry.BitSize / 16);
        arArray.Dim[0] = arrayType;
        return arArray;
      }
      else if (entry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger8)
      {
        EcInfoOdDataTypeArrayInfo arrayType = new EcInfoOdDataTypeArrayInfo ();
        // One SINT element per 8 bits.
        arrayType.Elements = entry.BitSize / 8;
        arrayType.LBound = 0;
        EcInfoOdDataTypeArray arArray = new EcInfoOdDataTypeArray (od);
        arArray.BaseTypeName = "SINT";
        arArray.BitSize = entry.BitSize;
        arArray.Name = EcEniCoeOdDataTypeHelper.GetName (entry.Value.Type, (int)entry.BitSize / 8);
        arArray.Dim[0] = arrayType;
        return arArray;
      }
      else if (entry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger16)
      {
        EcInfoOdDataTypeArrayInfo arrayType = new EcInfoOdDataTypeArrayInfo ();
        // One INT element per 16 bits.
        arrayType.Elements = entry.BitSize / 16;
        arrayType.LBound = 0;
        EcInfoOdDataTypeArray arArray = new EcInfoOdDataTypeArray (od);
        arArray.BaseTypeName = "INT";
        arArray.BitSize = entry.BitSize;
        arArray.Name = EcEniCoeOdDataTypeHelper.GetName (entry.Value.Type, (int)entry.BitSize / 16);
        arArray.Dim[0] = arrayType;
        return arArray;
      }
      else if (entry.Value.Type == EcEniCoeOdDataType.EArrayOfInteger32)
      {
        EcInfoOdDataTypeArrayInfo arrayType = new EcInfoOdDataTypeArrayInfo ();
        // One DINT element per 32 bits; for example, 96 bits give 3 elements.
        arrayType.Elements = entry.BitSize / 32;
        arrayType.LBound = 0;
        EcInfoOdDataTypeArray arArray = new EcInfoOdDataTypeArray (od);
        arArray.BaseTypeName = "DINT";
        arArray.BitSize = entry.BitSize;
        arArray.Name = EcEniCoeOdDataTypeHelper.GetName (entry.Value.Type, (int)entry.BitSize / 32);
        arArray.Dim[0] = arrayType;
        return arArray;
      }
      else if (entry.Value.Type == EcEniCoeOdDataType.EArrayOfUnsigned32)
      {
        EcInfoOdDataTypeArrayInfo arrayType = new EcInfoOdDataTypeArrayInfo ();
        // One UDINT element per 32 bits.
        arrayType.Elements = entry.BitSize / 32;
        arrayType.LBound = 0;
        EcInfoOdDataTypeArray arArray = new EcInfoOdDataTypeArray (od);
        arArray.BaseTypeName = "UDINT";
        arArray.BitSize = entry.BitSize;
        arArray.Name = EcEniCoeOdDataTypeHelper.GetName (entry.Value.Type, (int)entry.BitSize / 32);
        arArray.Dim[0] = arrayType;
        return arArray;
      }
      else
      {
        // Callers that rely on the array description get null for every other type.
        return null;
      }
    }

    /// <summary>
    /// Maps "BIT1" through "BIT8" to 1 through 8; any other name gives 0, so it adds nothing to the
    /// sums that use it.
    /// </summary>
    private uint BitBitSize (string p)
    {
      if (p.Equals ("BIT1"))
        return 1;
      else if (p.Equals ("BIT2"))
        return 2;
      else if (p.Equals ("BIT3"))
        return 3;
      else if (p.Equals ("BIT4"))
        return 4;
      else if (p.Equals ("BIT5"))
        return 5;
      else if (p.Equals ("BIT6"))
        return 6;
      else if (p.Equals ("BIT7"))
        return 7;
      else if (p.Equals ("BIT8"))
        return 8;
      // Reached for every name outside BIT1 to BIT8.
      return 0;
    }

    /// <summary>
    /// Matches on the stored type's Name, not on the dictionary key.
    /// </summary>
    private void RemoveDatatypeEntry (EcInfoOd od, string entry)
    {
      foreach (var dt in od.DataTypes)
      {
        if (dt.Value.Name == entry)
        {
          // Only the first match is removed; the break right after is needed because changing the
          // dictionary while enumerating it ends the enumeration with an exception.
          od.DataTypes.Remove (dt.Key);
          break;
        }
      }
    }

    /// <summary>
    /// Initial command list
    /// </summary>
    public class ItemListInitCmd : EcListHelper.IItemList
    {
      /// <summary>
      /// Wraps the read-only init command list for the shared list helper without copying it.
      /// </summary>
      private readonly ReadOnlyCollection<InitCmd> _list;

      public ItemListInitCmd (ReadOnlyCollection<InitCmd> list)
      {
        // Throws ArgumentNullException when the assertion fails, so no instance with a null list
        // is built.
        if (Logger.InternalError.AssertListArgument (list, "EcEniSlaveCoe.ItemListInitCmd: list is null!")) throw new ArgumentNullException ( "list" );
        _list = list;
      }

      public EcListHelper.IItem Get (int idx)
      {
        // No range check here: an index outside 0..Size()-1 throws from the collection.
        return _list[idx];
      }

      public int Size ()
      {
        // Size follows the wrapped collection, so it always matches the indexes that Get accepts.
        return _list.Count;
      }
    }

    /// <summary>
    /// Initialization commands container class
    /// </summary>
    public class InitCmd : EcEniSlaveInitCmd
    {
      /// <summary>
      /// Initialisation commands are protected against user changes.
      /// </summary>
      public bool Fixed { get; set; }

      /// <summary>
      /// Write the CoE object as a complete access, all subindex entries will be written.
      /// </summary>
      public bool CompleteAccess { get; set; }

      /// <summary>
      /// Add once count
      /// </summary>
      public uint Ccs { get; set; }

      /// <summary>
      /// Object index
      /// </summary>
      public uint Index { get; set; }

      /// <summary>
      /// Object sub index
      /// </summary>
      public uint SubIndex { get; set; }

      /// <summary>
      /// Holds the configuration command untyped; InfoCommand casts it, and the getter throws if an
      /// object of another type is stored here.
      /// </summary>
      public object InfoCommandObject { get; set; }

      /// <summary>
      /// EcInfoCoEInitCommand command object
      /// </summary>
      public EcInfoCoEInitCommand InfoCommand
      {
        // null stays null through the cast, which the edit and move methods check for.
        get { return (EcInfoCoEInitCommand) InfoCommandObject; }
        set { InfoCommandObject = value; }
      }

      public InitCmd ()
      {
        // Commands created here start with Ccs 1; Read and the setters may overwrite it.
        Ccs = 1;
      }

      public override string ToListItem ()
      {
        // Index in four-digit hex and SubIndex as three decimal digits; for example, Index 0x1C12
        // and SubIndex 1 give "0x1C12:001".
        return String.Format ("0x{0:X4}:{1:D3}", Index, SubIndex);
      }

      public override int ToHashItem ()
      {
        // The base hash and all fields are joined into one string and hashed; booleans join as
        // "True" or "False", for example "…TrueFalse1461121".
        return ("" + base.ToHashItem () +
                Fixed + CompleteAccess + Ccs + Index + SubIndex).GetHashCode ();
      }
    }

    /// <summary>
    /// Provides a mapping of the unit and prefix to a string value
    /// </summary>
    public class UnitHelper
    {
      /// <summary>
      /// dictionary for prefix values
      /// </summary>
      private static readonly Dictionary<uint, string> PrefixDict = new Dictionary<uint, string>
        {
          {0, string.Empty},
          {18, "E"}, {15, "P"}, {12, "T"}, {9, "G"}, {6, "M"}, {3, "k"}, {2, "h"}, {1, "da"},
          {255, "d"}, {254, "c"}, {253, "m"}, {250, "u"}, {247, "n"}, {244, "p"}, {241, "f"}, {238, "a"},
        };

      /// <summary>
      /// dictionary for numerator and denominator
      /// </summary>
      private static readonly Dictionary<uint, string> NumAndDenomDict = new Dictionary<uint, string>
        {
          {0, string.Empty},
          {1, "m"}, {2, "kg"}, {3, "s"}, {4, "A"}, {5, "K"}, {6, "mol"}, {7, "cd"}, {16, "rad"}, {17, "sr"},
          {32, "Hz"}, {33, "N"}, {34, "Pa"}, {35, "J"}, {36, "W"}, {37, "C"}, {38, "V"}, {39, "F"}, {40, "Ω"},
          {41, "S"}, {42, "Wb"}, {43, "T"}, {44, "H"}, {45, "°C"}, {46, "lm"}, {47, "lx"}, {48, "Bq"}, {49, "Gy"},
          {50, "Sv"}, {51, "kat"}, {64, "g*"}, {65, "°"}, {66, "'"}, {67, "''"}, {68, "l"}, {69, "a"}, {70, "ha"},
          {71, "min"}, {72, "h"}, {73, "d"}, {74, "a"}, {75, "g"}, {76, "t"}, {78, "bar"}, {79, "P"}, {80, "St"},
          {81, "eV"}, {82, "u"}, {83, "AU"}, {84, "pc"}, {85, "m/s²"}, {86, "Nm"}, {87, "s²"}, {88, "m²"}, {89, "m³"},
          {90, "Pa s"}, {91, "J/(kg K)"}, {92, "W/(m K)"}, {93, "J/(m K)"}, {94, "W/(m² sr)"}, {95, "kat/m³"}
        };

      /// <summary>
      /// Uses the top three bytes of the unit value as prefix, numerator and denominator ids; the
      /// lowest byte is ignored.
      /// </summary>
      internal static string ConvertUnit (uint? unit)
      {
        // No unit gives an empty string.
        if (unit == null) return "";

        try
        {
          // For example, 0xFD010300 gives prefix 253 "m", numerator 1 "m" and denominator 3 "s",
          // so the result is "mm/s".
          byte prefixId = (byte)((uint)unit >> 24);
          byte numeratorId = (byte)((uint)unit >> 16);
          byte denominatorId = (byte)((uint)unit >> 8);

          // A lookup of an id missing from either dictionary throws KeyNotFoundException, which is
          // handled below.
          string unitOfMeasure = PrefixDict[prefixId] + NumAndDenomDict[numeratorId];
          // Denominator id 0 means no "/" part is added.
          if (denominatorId != 0) unitOfMeasure += ("/" + NumAndDenomDict[denominatorId]);

          return unitOfMeasure;
        }
        catch (KeyNotFoundException)
        {
          // Any unknown id falls back to the unit as a decimal number; for example, 0x00630000 has
          // numerator 99, which is not in the dictionary, so the result is "6488064".
          return unit.ToString();
        }
      }
    }

    /// <summary>
    /// CoE data entry
    /// </summary>
    public class CoeOdSubEntry
    {
      /// <summary>
      /// Source entry set by ReadOfflineOd. The conversion methods below need it to read the
      /// entry's type and size.
      /// </summary>
      internal EcEniCoeOdEntry CoeOdObject { get; set; }
     
      public string Name { get; set; }
    
      public uint SubIndex { get; set; }
     
      /// <summary>
      /// Value converted once when the entry was read.
      /// </summary>
      public object Value { get; set; }
     
      public string Unit { get; set; }
     
      public string ValueAsString { get; set; }
     
      public EcEniCoeOdDataType Type { get; set; }
     
      public string TypeAsString { get; set; }
     
      /// <summary>
      /// Result of ConvertFlags, so it may be null when the source flags were null.
      /// </summary>
      public List<ECoeOdFlags> Flags { get; set; }
     
      public string FlagsAsString { get; set; }
     
      public IEnumerable<EcEniCoeOdEnumConstant> EnumValues { get; set; }

      public uint BitSize { get; set; }

      public override string ToString()
      {
        // SubIndex is padded to two digits, for example SubIndex 3 with name Status gives "03
        // Status (…)".
        return $"{SubIndex:D2} {Name} ({TypeAsString})";
      }

      /// <summary>
      /// Converts the new value to a hex byte array string
      /// </summary>
      /// <param name="newValue">new value object of the entry</param>
      /// <returns>hex byte string. e.g.. 00 01 02 03</returns>
      public string ValueToByteArrayString (Object newValue)
      {
        // Turns a new value into the hex byte string for this entry's type, using the stored
        // source entry.
        return EcTypeConverter.CoeOdEntryValueToByteArrayString (CoeOdObject, newValue);
      }

      /// <summary>
      /// Converts the new value to an object
      /// </summary>
      /// <param name="newValue">new value hex byte string. e.g.. 00 01 02 03</param>
      /// <returns>parsed value object</returns>
      public object ByteArrayStringToValue (string newValue)
      {
        // The reverse of ValueToByteArrayString, from a hex byte string back to a value object.
        return EcTypeConverter.CoeOdEntryByteArrayStringToValue(CoeOdObject, newValue);
      }

      public string ValueToString (object newValue)
      {
        // Formats a new value as a plain string for this entry.
        return EcTypeConverter.CoeOdEntryValueToString (CoeOdObject, newValue);
      }

      public string ValueToFormattedString(object newValue)
      {
        // Same as ValueToString, but through the converter's formatted variant.
        return EcTypeConverter.CoeOdEntryValueToFormattedString(CoeOdObject, newValue);
      }
     
    }

    /// <summary>
    /// CoE entry flags
    /// </summary>
    public enum ECoeOdFlags
    {
      /// <summary>
      /// Set by ConvertFlags; one value per access direction and state, so a read-write entry
      /// carries two values.
      /// </summary>
      ERxPdoMapping,
      ETxPdoMapping,
      EPreOpAccessRead,
      EPreOpAccessWrite,
      ESafeOpAccessRead,
      ESafeOpAccessWrite,
      EOpAccessRead,
      EOpAccessWrite,
      EBackup,
      ESetting      
    }

    /// <summary>
    /// supported profiles
    /// </summary>
    public enum EProfileNo
    {
      /// <summary>
      /// ProfileNo returns only these three values.
      /// </summary>
      ENone = 0,
      ECia402 = 0x0192,
      EMdp5001 = 0x1389
    }

    /// <summary>
    /// CoE data base entry
    /// </summary>
    public class CoeOdEntry
    {
     
      /// <summary>
      /// Copied from the creator's object in ReadOfflineOd.
      /// </summary>
      public string Name { get; set; }
     
      public uint Index { get; set; }
     
      public uint BitSize { get; set; }

      /// <summary>
      /// Both slot flags are copied unchanged from the source object.
      /// </summary>
      public bool DependOnSlot { get; set; }
      public bool DependOnSlotGroup { get; set; }
     
      public List<CoeOdSubEntry> SubEntries { get; set; }

      public CoeOdEntry ()
      {
        // SubEntries is never null after construction, so ReadOfflineOd can add to it directly.
        SubEntries = new List<CoeOdSubEntry> ();
      }

      public override string ToString()
      {
        // For example, Index 0x1C12 with name "RxPDO assign" and 2 sub entries gives "0x1C12:RxPDO
        // assign (2)".
        return $"0x{Index:X}:{Name} ({SubEntries.Count})";
      }
    }

    /// <summary>
    /// CoE object dictionary
    /// </summary>
    private List<CoeOdEntry> _odEntries;

    /// <summary>
    /// offline object dictionary entries
    /// </summary>
    public List<CoeOdEntry> OdEntries
    {
      // Built on first access and cached; Read sets the cache to null, so the next access builds
      // it again from the current configuration.
      get { return _odEntries ?? ( _odEntries = ReadOfflineOd () ); }
    }

    /// <summary>
    /// Diagnosis messages
    /// </summary>
    public Dictionary<UInt32, string> DiagMessages { get; private set; }

    /// <summary>
    /// owner
    /// </summary>
    public EcEniSlave Slave { get; private set; }

    /// <summary>
    /// initial commands
    /// </summary>
    public ReadOnlyCollection<InitCmd> InitCmds { get; set; }

    /// <summary>
    /// get the profile no
    /// </summary>
    public EProfileNo ProfileNo
    {
      get
      {
        // Only the first profile is checked.
        if (Slave.SlaveConfig.Information.FirstProfile != null)
        {
          EcInfoProfileId profileId = Slave.SlaveConfig.Information.FirstProfile.ProfileId;

          // Profile ids other than these two, including a present but different profile, give
          // ENone.
          if (profileId == EcInfoProfileId.ECia402)
          {
            return EProfileNo.ECia402;
          }

          if (profileId == EcInfoProfileId.EMdp5001)
          {
            return EProfileNo.EMdp5001;
          }

          // A present profile that is not CiA402 or MDP 5001.
          return EProfileNo.ENone;
        }

        // No profile at all.
        return EProfileNo.ENone;
      }
    }

    /// <summary>
    /// get channel count
    /// </summary>
    public uint? ChannelCount
    {
      get
      {
        // null means no profile; otherwise the profile's own value, which may also be null.
        if (Slave.SlaveConfig.Information.FirstProfile != null)
        {
          // Passed through unchanged.
          return Slave.SlaveConfig.Information.FirstProfile.ChannelCount;
        }

        // Only reached without a first profile.
        return null;
      }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    private EcEniSlaveCoe (EcEniSlave slave)
    {
      // The owner is fixed for the life of the object; the setter is private.
      Slave = slave;

      // Callers can use InitCmds and DiagMessages before any Read without null checks.
      List<InitCmd> initCmds = new List<InitCmd> ();
      InitCmds = initCmds.AsReadOnly ();
      DiagMessages = new Dictionary<uint, string> ();
    }

    /// <summary>
    /// Creates the CoE object.
    /// </summary>
    /// <param name="slave">parent</param>
    /// <returns></returns>
    public static EcEniSlaveCoe Create (EcEniSlave slave)
    {
      // A null slave yields null after the assertion.
      if (Logger.InternalError.AssertArgument (slave != null, "EcSlaveCoe: slave is null!")) return null;

      EcEniSlaveCoe coeSlave = new EcEniSlaveCoe (slave);

      // Without a mailbox, the object is returned and no feature is added to the slave.
      if (slave.SlaveConfig.Information.Mailbox == null) return coeSlave;

      // MailBox supported
      slave.Features.Add (EcEniSlave.EFeature.EMailBox);
      // EMailBoxState is added only when the mailbox reports state support.
      if (slave.SlaveConfig.Information.Mailbox.MboxStateSupported)
        slave.Features.Add (EcEniSlave.EFeature.EMailBoxState);

      // Mailbox without CoE: only the mailbox features are recorded.
      if (slave.SlaveConfig.Information.Mailbox.CoE == null)
        return coeSlave;

      // Each CoE capability flag in the configuration adds its matching slave feature.
      slave.Features.Add (EcEniSlave.EFeature.ECoe);
      if (slave.SlaveConfig.Information.Mailbox.CoE.SdoInfo)
        slave.Features.Add (EcEniSlave.EFeature.ECoeSdoInfo);
      if (slave.SlaveConfig.Information.Mailbox.CoE.PdoUpload)
        slave.Features.Add (EcEniSlave.EFeature.ECoePdoUpload);
      if (slave.SlaveConfig.Information.Mailbox.CoE.PdoAssign)
        slave.Features.Add (EcEniSlave.EFeature.ECoePdoAssign);
      if (slave.SlaveConfig.Information.Mailbox.CoE.PdoConfig)
        slave.Features.Add (EcEniSlave.EFeature.ECoePdoConfig);
      if (slave.SlaveConfig.Information.Mailbox.CoE.CompleteAccess)
        slave.Features.Add (EcEniSlave.EFeature.ECoeCompleteAccess);
      if (slave.SlaveConfig.Information.Mailbox.CoE.DiagHistory)
        slave.Features.Add (EcEniSlave.EFeature.ECoeDiagHistory);

      // For MDP slaves, a present object dictionary is enough, even with zero objects; other
      // slaves need at least one object. Both checks read Information.FirstProfile.
      if (slave.SlaveConfig.Information.MdpSupported)
      {
        // check if Offline OD is really avaiable
        if (slave.SlaveConfig.Information.FirstProfile != null && slave.SlaveConfig.Information.FirstProfile.ObjectDictionary != null)
        {
          // Added after the dictionary check for MDP slaves.
          slave.Features.Add(EcEniSlave.EFeature.ECoeOfflineOd);
        }
      }
      else
      {
        // check if Offline OD is really available
        if (slave.SlaveConfig.Information.FirstProfile != null && slave.SlaveConfig.Information.FirstProfile.ObjectDictionary != null &&
            slave.SlaveConfig.Information.FirstProfile.ObjectDictionary.Objects.Count > 0)
        {
          // Added only when the dictionary has at least one object.
          slave.Features.Add (EcEniSlave.EFeature.ECoeOfflineOd);
        }
      }

      // The same instance is returned on every path after the null check.
      return coeSlave;
    }
  }  
}
