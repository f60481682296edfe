/*
 * Keeps an editable in-memory copy of a slave's SoE init commands and object-dictionary entries,
 * and keeps that copy in step with the slave's ENI data in `EniSlave.SoeData`. `Read` fills both
 * lists lazily the first time either property is read. The edit methods change the local
 * `InitCmds` list, then `WriteInitCmds` pushes the differences into the ENI data through
 * `EcListHelper.Update` and the nested `Modifier`. `Modifier` copies commands field by field
 * between the two command types, casting the transition enums, and sends additions, edits and
 * removals to either `SoeData` or the local list depending on the runtime types it receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
  public class EcSlaveCfgSoe
  {
    /// <summary>
    /// The slave whose `EniSlave.SoeData` is both the source read by `Read` and the target written
    /// by `WriteInitCmds`.
    /// </summary>
    private readonly EcSlave _slave;
    private readonly Modifier _modifier;
    /// <summary>
    /// Null means not yet read; the property getter then calls `Read`, which fills this list and
    /// `_odEntries` if that is still null.
    /// </summary>
    private List<InitCmd> _initCmds;
    private List<OdEntry> _odEntries;

    public List<InitCmd> InitCmds
    {
      get
      {
        if (_initCmds == null)
        {
          Read();
        }
        return _initCmds;
      }
      set
      {
        _initCmds = value;
      }
    }

    public List<OdEntry> OdEntries
    {
      get
      {
        if (_odEntries == null)
        {
          Read();
        }
        return _odEntries;
      }
      set
      {
        _odEntries = value;
      }
    }

    /// <summary>
    /// `Modifier`'s constructor throws `ArgumentNullException` when `slave.EniSlave` is null, so
    /// construction fails for a slave without ENI data.
    /// </summary>
    private EcSlaveCfgSoe(EcSlave slave)
    {
      _slave = slave;
      _modifier = new Modifier(slave, _slave.EniSlave);
    }

    /// <summary>
    /// `AssertArgument` returns true when its check fails, so a null slave yields a null result
    /// instead of an exception.
    /// </summary>
    public static EcSlaveCfgSoe Create(EcSlave slave)
    {
      if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveSoe: slave is null!"))
      {
        return null;
      }
      return new EcSlaveCfgSoe(slave);
    }

    /// <summary>
    /// On the first call, the commands are copied from the ENI data. Later calls refresh the
    /// existing local list from the ENI data instead. Object-dictionary entries are built only once
    /// and are never refreshed here.
    /// </summary>
    public void Read()
    {
      if (_initCmds == null)
      {
        _initCmds = new List<InitCmd>();
        foreach (var cmd in _slave.EniSlave.SoeData.InitCmds)
        {
          var initCmd = new InitCmd
          {
            Data = cmd.Data,
            Comment = cmd.Comment,
            Idn = cmd.Idn,
            Chn = cmd.Chn,
            Fixed = cmd.Fixed,
          };
          foreach (var transition in cmd.Transition)
          {
            // The cast maps each transition by its numeric value from the ENI enum to the
            // configuration enum.
            initCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)transition);
          }
          _initCmds.Add(initCmd);
        }
      }
      else
      {
        // Direction matters here: the ENI list is the source and the local list is the target,
        // which is the reverse of `WriteInitCmds`.
        EcListHelper.Update(_modifier, new EcEniSlaveSoe.ItemListInitCmd(_slave.EniSlave.SoeData.InitCmds), new ItemListInitCmd(InitCmds));
      }
      if (_odEntries == null)
      {
        _odEntries = new List<OdEntry>();
        foreach (var soeEntry in _slave.EniSlave.SoeData.OdEntries)
        {
          // Each entry keeps a reference to its ENI entry, so that the value-conversion helpers
          // can forward to it.
          var entry = new OdEntry(soeEntry)
          {
            Name = soeEntry.Name,
            Index = soeEntry.Index,
            IndexToWrite = soeEntry.GenerateIndexToWrite(),
            ValueAsString = soeEntry.ValueAsString,
            Value = soeEntry.Value,
            EnumValues = soeEntry.EnumValues,
          };
          _odEntries.Add(entry);
        }
      }
    }

    /// <summary>
    /// Commands are matched only by the `Idn`/`Chn` pair; the first match is returned, or null when
    /// no ENI command has that pair.
    /// </summary>
    public static EcEniSlaveSoe.InitCmd FindEniInitCmd(EcEniSlave eniSlave, InitCmd initCmd)
    {
      if (Logger.InternalError.AssertArgument(eniSlave != null, "EcEniSlaveSoe.FindEniInitCmd(): eniSlave is null!"))
      {
        return null;
      }
      if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveSoe.FindEniInitCmd(): initCmd is null!"))
      {
        return null;
      }
      return eniSlave.SoeData.InitCmds.FirstOrDefault(c => c.Idn == initCmd.Idn && c.Chn == initCmd.Chn);
    }

    /// <summary>
    /// Builds a new ENI command from a local one, copying the scalar fields and casting each
    /// transition.
    /// </summary>
    public static EcEniSlaveSoe.InitCmd CreateEniInitCmd(InitCmd initCmd)
    {
      if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveSoe.CreateEniInitCmd(): initCmd is null!"))
      {
        return null;
      }
      var cmd = new EcEniSlaveSoe.InitCmd
      {
        Data = initCmd.Data,
        Comment = initCmd.Comment,
        Chn = initCmd.Chn,
        Idn = initCmd.Idn,
        Fixed = initCmd.Fixed,
      };
      foreach (var transition in initCmd.Transition)
      {
        cmd.Transition.Add((EcEniSlaveInitCmd.ETransition)transition);
      }
      return cmd;
    }

    /// <summary>
    /// Despite sharing the name of the overload above, this one goes the other way, building a
    /// local command from an ENI command.
    /// </summary>
    public static InitCmd CreateEniInitCmd(EcEniSlaveSoe.InitCmd initCmd)
    {
      if (Logger.InternalError.AssertArgument(initCmd != null, "EcEniSlaveSoe.CreateEniInitCmd(): initCmd is null!"))
      {
        return null;
      }
      var cmd = new InitCmd
      {
        Chn = initCmd.Chn,
        Idn = initCmd.Idn,
        Data = initCmd.Data,
        Comment = initCmd.Comment,
        Fixed = initCmd.Fixed,
      };
      foreach (var transition in initCmd.Transition)
      {
        cmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)transition);
      }
      return cmd;
    }

    /// <summary>
    /// Appends at the end without a duplicate check, then writes the whole list so the ENI data
    /// gains the new command.
    /// </summary>
    public bool AddInitCmd(InitCmd initCmd)
    {
      InitCmds.Add(initCmd);
      return WriteInitCmds(InitCmds);
    }

    /// <summary>
    /// The caller is expected to have already changed the command object in place; this only checks
    /// that it is in the list and propagates the whole list.
    /// </summary>
    public bool EditInitCmd(InitCmd initCmd)
    {
      if (!InitCmds.Contains(initCmd))
      {
        return false;
      }
      return WriteInitCmds(InitCmds);
    }

    /// <summary>
    /// A dry run: nothing is moved or written.
    /// </summary>
    public bool CanMoveInitCmd(InitCmd initCmd, int step)
    {
      return MoveInitCmdInt(initCmd, step, true);
    }

    /// <summary>
    /// Failure is only reported through the assert; the caller gets no result.
    /// </summary>
    public void MoveInitCmd2(InitCmd initCmd, int step)
    {
      Logger.InternalError.Assert(MoveInitCmdInt(initCmd, step), $"EcSlaveCfgSoe.MoveInitCmd2({initCmd.GenerateName()} -> {step})");
    }

    [Obsolete("MoveInitCmd is deprecated, please use MoveInitCmd2 instead.")]
    public bool MoveInitCmd(InitCmd initCmd, int step, bool tryOnly = false)
    {
      return MoveInitCmdInt(initCmd, step, tryOnly);
    }

    /// <summary>
    /// With `tryOnly`, `CanMoveItem` collects into `cmds` the commands the move would touch, and
    /// the move counts as possible only if none of them is `Fixed`. Otherwise the item is moved
    /// inside `InitCmds`, and the reordered list is written.
    /// </summary>
    private bool MoveInitCmdInt(InitCmd initCmd, int step, bool tryOnly = false)
    {
      if (Logger.InternalError.AssertArgument(initCmd != null, "EcSlaveSoe.MoveInitCmd(): initCmd is null!"))
      {
        return false;
      }
      if (tryOnly)
      {
        var cmds = new List<InitCmd>();
        if (!EcListHelper.CanMoveItem(InitCmds, initCmd, step, cmds))
        {
          return false;
        }
        return cmds.All(c => !c.Fixed);
      }
      if (!EcListHelper.MoveItem(InitCmds, initCmd, step))
      {
        return false;
      }
      return WriteInitCmds(InitCmds);
    }

    public bool RemoveInitCmd(InitCmd initCmd)
    {
      if (!InitCmds.Contains(initCmd))
      {
        return false;
      }
      InitCmds.Remove(initCmd);
      return WriteInitCmds(InitCmds);
    }

    /// <summary>
    /// The argument replaces the local list by reference before the sync, so it stays in place even
    /// if `Update` fails and false is returned. Here the local list is the source and the ENI list
    /// is the target. The notification and the dependency update run only when `Update` reports
    /// that it changed something.
    /// </summary>
    public bool WriteInitCmds(List<InitCmd> initCmds, bool skipUpdateDependencies = false)
    {
      InitCmds = initCmds;
      bool modified;
      if (!EcListHelper.Update(_modifier, new ItemListInitCmd(InitCmds), new EcEniSlaveSoe.ItemListInitCmd(_slave.EniSlave.SoeData.InitCmds), out modified))
      {
        return false;
      }
      if (modified)
      {
        _slave.Device.Notifier.Add(NotificationCode.EOnInitCmdTabChanged, null);
        _slave.UpdateSlaveDependencies(skipUpdateDependencies);
      }
      return true;
    }

    /// <summary>
    /// The runtime types of the items and lists passed in select the direction: local `InitCmd`
    /// items go to `SoeData`, and ENI `InitCmd` items go into an `ItemListInitCmd`.
    /// </summary>
    public class Modifier : EcListHelper.IItemListModifier
    {
      private readonly EcSlave _slave;
      private readonly EcEniSlave _eniSlave;

      public Modifier(EcSlave slave, EcEniSlave eniSlave)
      {
        if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgSoe.Modifier: slave is null!"))
        {
          throw new ArgumentNullException("slave");
        }
        if (Logger.InternalError.AssertArgument(eniSlave != null, "EcSlaveCfgSoe.Modifier: eniSlave is null!"))
        {
          throw new ArgumentNullException("eniSlave");
        }
        _slave = slave;
        _eniSlave = eniSlave;
      }

      /// <summary>
      /// A local command is converted and added to the ENI data whatever list was passed. An ENI
      /// command is converted and appended only when the target is the local list wrapper.
      /// </summary>
      public bool AddListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
      {
        if (item is InitCmd)
        {
          var initCmd = item as InitCmd;
          var eniInitCmd = new EcEniSlaveSoe.InitCmd
          {
            Data = initCmd.Data,
            Comment = initCmd.Comment,
            Idn = initCmd.Idn,
            Chn = initCmd.Chn,
            Fixed = initCmd.Fixed,
          };
          foreach (var transition in initCmd.Transition)
          {
            eniInitCmd.Transition.Add((EcEniSlaveInitCmd.ETransition)transition);
          }
          return _eniSlave.SoeData.AddInitCmd(eniInitCmd);
        }
        if (items is EcSlaveCfgSoe.ItemListInitCmd && item is EcEniSlaveSoe.InitCmd)
        {
          var cfgItems = items as EcSlaveCfgSoe.ItemListInitCmd;
          var eniInitCmd = item as EcEniSlaveSoe.InitCmd;
          var initCmd = new InitCmd
          {
            Data = eniInitCmd.Data,
            Comment = eniInitCmd.Comment,
            Idn = eniInitCmd.Idn,
            Chn = eniInitCmd.Chn,
            Fixed = eniInitCmd.Fixed,
          };
          foreach (var transition in eniInitCmd.Transition)
          {
            initCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)transition);
          }
          cfgItems.Add(initCmd);
          return true;
        }
        return false;
      }

      /// <summary>
      /// Every field is copied, and the transitions are cleared before being re-added, so
      /// transitions missing from the source do not survive on the target. Only the ENI side then
      /// calls `SoeData.EditInitCmd` to commit.
      /// </summary>
      public bool EditListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
      {
        if (src is InitCmd && dst is EcEniSlaveSoe.InitCmd)
        {
          var initCmd = src as InitCmd;
          var eniInitCmd = dst as EcEniSlaveSoe.InitCmd;
          eniInitCmd.Data = initCmd.Data;
          eniInitCmd.Comment = initCmd.Comment;
          eniInitCmd.Idn = initCmd.Idn;
          eniInitCmd.Chn = initCmd.Chn;
          eniInitCmd.Fixed = initCmd.Fixed;
          eniInitCmd.Transition.Clear();
          foreach (var transition in initCmd.Transition)
          {
            eniInitCmd.Transition.Add((EcEniSlaveInitCmd.ETransition)transition);
          }
          return _eniSlave.SoeData.EditInitCmd(eniInitCmd);
        }
        if (src is EcEniSlaveSoe.InitCmd && dst is InitCmd)
        {
          var eniInitCmd = src as EcEniSlaveSoe.InitCmd;
          var initCmd = dst as InitCmd;
          initCmd.Data = eniInitCmd.Data;
          initCmd.Comment = eniInitCmd.Comment;
          initCmd.Idn = eniInitCmd.Idn;
          initCmd.Chn = eniInitCmd.Chn;
          initCmd.Fixed = eniInitCmd.Fixed;
          initCmd.Transition.Clear();
          foreach (var transition in eniInitCmd.Transition)
          {
            initCmd.Transition.Add((EcSlaveCfgInitCmd.ETransition)transition);
          }
          return true;
        }
        return false;
      }

      /// <summary>
      /// The ENI removal result comes from `SoeData`, while local removal always reports success,
      /// even if the item was not in the list.
      /// </summary>
      public bool RemoveListItem(EcListHelper.IItemList items, EcListHelper.IItem item)
      {
        if (items is EcEniSlaveSoe.ItemListInitCmd && item is EcEniSlaveSoe.InitCmd)
        {
          var eniInitCmd = item as EcEniSlaveSoe.InitCmd;
          return _eniSlave.SoeData.RemoveInitCmd(eniInitCmd);
        }
        if (items is EcSlaveCfgSoe.ItemListInitCmd && item is InitCmd)
        {
          var cfgItems = items as EcSlaveCfgSoe.ItemListInitCmd;
          var initCmd = item as InitCmd;
          cfgItems.Remove(initCmd);
          return true;
        }
        return false;
      }

      public bool EqualsListItem(EcListHelper.IItem src, EcListHelper.IItem dst)
      {
        // Items are compared property by property, ignoring `InfoCommandObject`, so a difference
        // only in that property is not treated as a change.
        return EcListHelper.PropertiesEquals(src, dst, "InfoCommandObject");
      }

      /// <summary>
      /// Bulk replacement is refused for the ENI list. For the local list, the contents are
      /// replaced wholesale; any source item that is not a local `InitCmd` becomes null through the
      /// `as` cast.
      /// </summary>
      public bool UpdateListItems(EcListHelper.IItem[] src, EcListHelper.IItemList dst)
      {
        if (dst is EcEniSlaveSoe.ItemListInitCmd)
        {
          return false;
        }
        if (dst is EcSlaveCfgSoe.ItemListInitCmd)
        {
          var cfgItems = dst as EcSlaveCfgSoe.ItemListInitCmd;
          cfgItems.Clear();
          cfgItems.AddRange(src.Select(initCmd => initCmd as InitCmd));
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Wraps the given list without copying it, so changes made through this wrapper appear
    /// directly in `InitCmds`.
    /// </summary>
    public class ItemListInitCmd : EcListHelper.IItemList
    {
      private readonly List<InitCmd> _list;

      public ItemListInitCmd(List<InitCmd> list)
      {
        // A null list throws instead of returning, because the wrapper cannot work without a list.
        if (Logger.InternalError.AssertListArgument(list, "EcSlaveCfgSoe.ItemListInitCmd: list is null!"))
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

    [XmlType("SoeInitCmd")]
    public class InitCmd : EcSlaveCfgInitCmd
    {
      /// <summary>
      /// The top bit of `Idn` selects P or S, bits 12 to 14 give the set number, and the low 12
      /// bits give the data number; `Chn` is shown as a letter counted from A. For example, `Idn`
      /// 0x8005 with `Chn` 1 gives "P-0-0005 (B)", and `Idn` 0x3020 with `Chn` 0 gives "S-3-0032
      /// (A)".
      /// </summary>
      public override string GenerateName()
      {
        var idn = Idn;
        var dft = idn & 0x8000u;
        var sn = (idn >> 12) & 0x7u;
        var dn = idn & 0xFFFu;
        return $"{(dft != 0 ? "P" : "S")}-{sn}-{dn:D4} ({(char)('A' + Chn)})";
      }

      public uint Idn { get; set; }
      public uint Chn { get; set; }
      public bool Fixed { get; set; }

      /// <summary>
      /// For example, `Idn` 0x8005 with `Chn` 1 gives "0x00008005:01".
      /// </summary>
      public override string ToListItem()
      {
        return $"0x{Idn:X8}:{Chn:D2}";
      }

      /// <summary>
      /// The hash is taken from one string made by joining the base hash, `Idn`, `Chn` and `Fixed`
      /// with no separators.
      /// </summary>
      public override int ToHashItem()
      {
        return ("" +
          "" + base.ToHashItem() +
          "" + Idn +
          "" + Chn +
          "" + Fixed).GetHashCode();
      }
    }

    /// <summary>
    /// Holds values copied at read time; each conversion method forwards to the wrapped ENI entry,
    /// so an entry built with a null ENI object throws when those methods are called.
    /// </summary>
    public class OdEntry
    {
      private readonly EcEniSlaveSoe.SoeOdEntry _soeOdObject;

      public string Name { get; set; }
      public uint Index { get; set; }
      public string IndexToWrite { get; set; }
      public object Value { get; set; }
      public string ValueAsString { get; set; }
      public IEnumerable<EcEniSoeOdEnumConstant> EnumValues { get; set; }

      public OdEntry(EcEniSlaveSoe.SoeOdEntry soeOdObject)
      {
        _soeOdObject = soeOdObject;
      }

      public string ValueToByteArrayString(object newValue)
      {
        return _soeOdObject.ValueToByteArrayString(newValue);
      }

      public object ByteArrayStringToValue(string newValue)
      {
        return _soeOdObject.ByteArrayStringToValue(newValue);
      }

      public string ValueToString(object newValue)
      {
        return _soeOdObject.ValueToString(newValue);
      }

      public string ValueToFormattedString(object newValue)
      {
        return _soeOdObject.ValueToFormattedString(newValue);
      }
    }
  }
}
