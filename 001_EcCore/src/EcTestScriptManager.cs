/*
 * Records, saves, loads and replays a script of configuration edits made to the slaves of a
 * configuration. One shared instance keeps an ordered list of entries, each holding a command and
 * its string arguments. Rec appends an entry as an edit happens, and Save writes each entry as a
 * line of the form "Cmd=arg;arg". Load clears the list and parses such a file back into it. Play
 * then runs the entries in order against the first device of an application instance and stops
 * with false at the first step that fails. Lists of slave addresses are stored as single
 * comma-joined arguments through the two ConvertList overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EcResources.Logger;

namespace EcCore
{
  public class EcTestScriptManager
  {
    #region Enums

    /// <summary>
    /// Members are written to the script by name and read back with Enum.Parse, so renaming a
    /// member stops older scripts from parsing that command.
    /// </summary>
    public enum EcCmd
    {
      EUnknown,
      ELoad,
      ECopy,
      ECut,
      EDisable,
      EEnable,
      ERemove,
      EDetachHcGroup,
      EAttachHcGroup,
      EMoveModule,
      ECopyModule,
      EChangePdoAssignment,
    };

    #endregion

    #region Variables

    /// <summary>
    /// Created on first access through Instance; the getter takes no lock.
    /// </summary>
    private static EcTestScriptManager _instance;

    /// <summary>
    /// Load skips any line starting with this, and Save writes its header line with it.
    /// </summary>
    private const string Comment = "#";
    /// <summary>
    /// Load keeps a line only when splitting on this gives exactly two parts, so an argument
    /// containing '=' causes the whole line to be ignored.
    /// </summary>
    private const char CmdSeparator = '=';
    /// <summary>
    /// Argument separator; a slave-address list inside one argument uses ',' instead, so the two
    /// separators must stay different.
    /// </summary>
    private const char ParamSeparator = ';';

    /// <summary>
    /// Play replays entries in insertion order, which is the order Rec or Load added them.
    /// </summary>
    private readonly List<Entry> _entries = new List<Entry>();

    #endregion

    #region Properties

    public static EcTestScriptManager Instance
    {
      get { return _instance ?? (_instance = new EcTestScriptManager()); }
    }

    #endregion

    #region Constructors, Destructors, ...

    private EcTestScriptManager()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// For an EcCmd this gives the member name, which StringToObj can parse back.
    /// </summary>
    private static string ObjToString(object obj)
    {
      return obj.ToString();
    }

    /// <summary>
    /// Handles only EcCmd, and Enum.Parse here is case-sensitive; "EFoo" returns defValue
    /// (EUnknown), and a numeric string such as "3" parses to ECut. Any other defValue type gives
    /// an empty string.
    /// </summary>
    private static object StringToObj(string obj, object defValue)
    {
      if (defValue.GetType() == typeof(EcCmd))
      {
        try
        {
          // get string and try to cast to defValue type
          return (EcCmd) Enum.Parse(typeof(EcCmd), obj);
        }
        catch
        {
          return defValue;
        }
      }
      // other object types unknown
      return "";
    }

    /// <summary>
    /// Clears existing entries first, so a load replaces the script instead of appending to it.
    /// Blank lines split into one part and are skipped; an unknown command name becomes an EUnknown
    /// entry.
    /// </summary>
    public void Load(string file)
    {
      Reset();
      foreach (string line in File.ReadAllLines(file))
      {
        if (!line.StartsWith(Comment))
        {
          string[] cmdSplit = line.Split(CmdSeparator);
          if (cmdSplit.Length == 2)
          {
            // Example: "ECut=1,2;1000;B;NONE;Undef" gives Args ["1,2", "1000", "B", "NONE",
            // "Undef"], and Play later splits the first argument on ','.
            var argList = cmdSplit[1].Split(ParamSeparator).ToList();
            _entries.Add(new Entry
            {
              Cmd = (EcCmd) StringToObj(cmdSplit[0], EcCmd.EUnknown),
              Args = argList
            });
          }
        }
      }
    }

    /// <summary>
    /// Overwrites the target file; the first line is a comment, so Load skips it when the file is
    /// read back.
    /// </summary>
    public void Save(string file)
    {
      List<string> lines = new List<string>();
      lines.Add("# Generated EC-Engineer Test-Script");
      foreach (var entry in _entries)
      {
        string line = ObjToString(entry.Cmd) + CmdSeparator;
        // Each argument is followed by ';', and TrimEnd then removes every trailing ';' from the
        // line.
        foreach (string arg in entry.Args) line += arg + ParamSeparator;
        lines.Add(line.TrimEnd(ParamSeparator));
      }
      File.WriteAllLines(file, lines.ToArray());
    }

    public void Reset()
    {
      _entries.Clear();
    }

    /// <summary>
    /// Arguments are converted to strings at record time, so their order must match the indexes
    /// Play reads for that command; slave lists are expected already joined by ConvertList.
    /// </summary>
    public void Rec(EcCmd cmd, params object[] args)
    {
      _entries.Add(new Entry
      {
        Cmd = cmd,
        Args = args.Select(a => a.ToString()).ToList()
      });
    }

    /// <summary>
    /// Iterates a copy of the list, so a Rec triggered during replay does not break the
    /// enumeration. Edits applied before a failing step stay applied. Only ELoad catches
    /// exceptions, so a bad number or a missing argument throws, and an EUnknown entry throws
    /// NotImplementedException.
    /// </summary>
    public bool Play(EcAppInstance appInstance, string testDir)
    {
      foreach (var entry in _entries.ToArray())
      {
        if (entry.Cmd == EcCmd.ELoad)
        {
          Stream stream = null;
          bool retVal = false;
          try
          {
            // Plain concatenation, so testDir must already end with a path separator.
            string file = testDir + entry.Args[0];
            stream = File.OpenRead(file);
            bool releaseInProgress;
            // releaseInProgress is ignored; only the Load result decides success.
            if (appInstance.Configuration.Load(stream, file, out releaseInProgress))
            {
              retVal = true;
            }
          }
          catch(Exception e)
          {
            LogManager.GlobalLogger.LogMsg(LogLevel.EError, "Project could not be loaded: "+e.Message);
          }
          finally
          {
            // The stream is closed whether Load succeeded, failed or threw.
            stream?.Close();
          }
          if (!retVal) return false;
        }
        else if (entry.Cmd == EcCmd.ECopy)
        {
          // Addresses not present on the device are dropped without error, so devSlaveList may be
          // shorter than the recorded list.
          var slaveAddressList = ConvertList(entry.Args[0]).Select(uint.Parse);
          var parentSlaveAddress = uint.Parse(entry.Args[1]);
          var portA = entry.Args[2];
          // "NONE" becomes uint.MaxValue, so the paste-after lookup below gives null unless a
          // slave has that address.
          var parentSlaveAddress2 = entry.Args[3].Equals("NONE") ? uint.MaxValue : uint.Parse(entry.Args[3]);
          var portB1 = entry.Args[4];

          // Each command acts only on Devices[0].
          var device = appInstance.Configuration.Devices[0];
          var devSlaveList = device.Slaves.Where(s => slaveAddressList.Any(s2 => s2 == s.Address)).ToList();
          var slavetoCutFrom = device.Slaves.FirstOrDefault(s => s.Address == parentSlaveAddress);
          if (slavetoCutFrom == null) return false;
          var slavetoPasteAfter = device.Slaves.FirstOrDefault(s => s.Address == parentSlaveAddress2);
          // The copy tree is built from the selected slaves before pasting; a null tree aborts
          // replay.
          var devTreeCopy = EcTree.BuildSubTreeOfSingleSlaves(devSlaveList);
          if (devTreeCopy == null) return false;

          var portToCutFrom = EcSlave.SlavePort.ParsePortShortName(portA);
          var portToPasteAfter = EcSlave.SlavePort.ParsePortShortName(portB1);

          if (!slavetoCutFrom.CopySlaves3(devSlaveList, devTreeCopy, portToCutFrom, slavetoPasteAfter, portToPasteAfter)) return false;
        }
        else if (entry.Cmd == EcCmd.ECut)
        {
          // Uses the same five arguments as ECopy, but moves the existing slaves without building
          // a copy tree.
          var slaveAddressList = ConvertList(entry.Args[0]).Select(uint.Parse);
          var parentSlaveAddress = uint.Parse(entry.Args[1]);
          var portA = entry.Args[2];
          var parentSlaveAddress2 = entry.Args[3].Equals("NONE") ? uint.MaxValue : uint.Parse(entry.Args[3]);
          var portB1 = entry.Args[4];

          var device = appInstance.Configuration.Devices[0];
          var devSlaveList = device.Slaves.Where(s => slaveAddressList.Any(s2 => s2 == s.Address)).ToList();
          var slavetoCutFrom = device.Slaves.FirstOrDefault(s => s.Address == parentSlaveAddress);
          if (slavetoCutFrom == null) return false;
          var slavetoPasteAfter = device.Slaves.FirstOrDefault(s => s.Address == parentSlaveAddress2);

          var portToCutFrom = EcSlave.SlavePort.ParsePortShortName(portA);
          var portToPasteAfter = EcSlave.SlavePort.ParsePortShortName(portB1);
          if (!slavetoCutFrom.CutSlaves3(devSlaveList, portToCutFrom, slavetoPasteAfter, portToPasteAfter)) return false;
        }
        else if (entry.Cmd == EcCmd.EDisable)
        {
          // The only argument is the address list; the CanDisableSlaves check must pass before
          // anything is changed.
          var slaveAddressList = ConvertList(entry.Args[0]).Select(uint.Parse);

          var device = appInstance.Configuration.Devices[0];
          var devSlaveList = device.Slaves.Where(s => slaveAddressList.Any(s2 => s2 == s.Address)).ToList();

          // check disable
          if (!device.CanDisableSlaves(devSlaveList)) return false;

          // apply actions
          if (!device.DisableSlaves(devSlaveList, false)) return false;
        }
        else if (entry.Cmd == EcCmd.EEnable)
        {
          var slaveAddressList = ConvertList(entry.Args[0]).Select(uint.Parse);
          // "MASTER" becomes 0, which makes the device itself the parent below; a slave whose
          // address is really 0 would be handled the same way.
          var parentSlaveAddress = entry.Args[1].Equals("MASTER") ? 0 : uint.Parse(entry.Args[1]);
          var portA = entry.Args[2];
          var parentSlaveAddress2 = entry.Args[3].Equals("NONE") ? uint.MaxValue : uint.Parse(entry.Args[3]);
          var portB1 = entry.Args[4];
         
          var device = appInstance.Configuration.Devices[0];
          var devSlaveList = device.Slaves.Where(s => slaveAddressList.Any(s2 => s2 == s.Address)).ToList();
          var parentDevice = (parentSlaveAddress != 0) ? device.Slaves.FirstOrDefault(s => s.Address == parentSlaveAddress) :(EcTreeDevice) device;
          if (parentDevice == null) return false;

          // check enable
          if(!device.CanEnableSlaves(devSlaveList)) return false;
          // The extracted subtree is used only as a check and is then discarded.
          if (device.Tree.ExtractSubTree(devSlaveList) == null) return false;

          // apply actions
          var slavetoPasteAfter = device.Slaves.FirstOrDefault(s => s.Address == parentSlaveAddress2);

          var portToCutFrom = EcSlave.SlavePort.ParsePortShortName(portA);
          var portToPasteAfter = EcSlave.SlavePort.ParsePortShortName(portB1);
          if (!device.EnableSlaves(devSlaveList, parentDevice, portToCutFrom, slavetoPasteAfter, portToPasteAfter)) return false;
        }
        else if (entry.Cmd == EcCmd.ERemove)
        {
          // Removal is replayed with an undefined port.
          var slaveAddressList = ConvertList(entry.Args[0]).Select(uint.Parse);
          var device = appInstance.Configuration.Devices[0];
          var devSlaveList = device.Slaves.Where(s => slaveAddressList.Any(s2 => s2 == s.Address)).ToList();

          // check remove
          if(!device.CanRemoveSlaves3(devSlaveList))return false;

          if (!device.RemoveSlaves3(devSlaveList, EcSlave.SlavePort.PortName.EPortUndef, false)) return false;
        }
        else if (entry.Cmd == EcCmd.EDetachHcGroup)
        {
          var slaveAddressList = ConvertList(entry.Args[0]).Select(uint.Parse);
          var device = appInstance.Configuration.Devices[0];
          var groups = device.GroupsData;
          var devSlaveList = device.Slaves.Where(s => slaveAddressList.Any(s2 => s2 == s.Address)).ToList();
          // Gives null when the listed slaves match no group, which fails the step.
          EcDeviceCfgGroups.Group group = groups.GetGroupBySlaves(devSlaveList);
          if (group == null) return false;

          // check detach
          if (!groups.CanDetachHcGroup(group)) return false;

          if (!groups.DetachHcGroup(@group)) return false;
        }
        else if (entry.Cmd == EcCmd.EAttachHcGroup)
        {
          var slaveAddressList = ConvertList(entry.Args[0]).Select(uint.Parse);
          var parentSlaveAddress = entry.Args[1].Equals("MASTER") ? 0 : uint.Parse(entry.Args[1]);
          var portA = entry.Args[2];
          var parentSlaveAddress2 = entry.Args[3].Equals("NONE") ? uint.MaxValue : uint.Parse(entry.Args[3]);
          var portB1 = entry.Args[4];

          var device = appInstance.Configuration.Devices[0];
          var groups = device.GroupsData;
          var devSlaveList = device.Slaves.Where(s => slaveAddressList.Any(s2 => s2 == s.Address)).ToList();
          // MASTER with a port is the device itself; MASTER with port Undef was recorded without a
          // parent, so the group is attached without being connected.
          var parentSlave = (parentSlaveAddress != 0) ? device.Slaves.FirstOrDefault(s => s.Address == parentSlaveAddress) : (portA.Equals("Undef") ? null : (EcTreeDevice)device);
          // A null parent is accepted only in the MASTER case with port "Undef"; an unknown slave
          // address fails.
          if (parentSlave == null && parentSlaveAddress != 0) return false;
          EcDeviceCfgGroups.Group group = groups.GetGroupBySlaves(devSlaveList);
          if(group == null) return false;

          // check attach
          if (!groups.CanAttachHcGroup(@group)) return false;

          // Despite its name this is the paste-after slave from the fourth argument, or null for
          // "NONE".
          var parentDevice = device.Slaves.FirstOrDefault(s => s.Address == parentSlaveAddress2);

          var portToCutFrom = EcSlave.SlavePort.ParsePortShortName(portA);
          var portToPasteAfter = EcSlave.SlavePort.ParsePortShortName(portB1);

          if (!groups.AttachHcGroup(group, parentSlave, portToCutFrom, parentDevice, portToPasteAfter)) return false;
        }
        else if (entry.Cmd == EcCmd.EMoveModule)
        {
          // Arguments are the slave address, the source slot number and the destination slot
          // number; a missing slave or slot fails the step.
          var slaveAddress = uint.Parse(entry.Args[0]);
          var srcSlotNr = uint.Parse(entry.Args[1]);
          var dstSlotNr = uint.Parse(entry.Args[2]);
          var slave = appInstance.Configuration.Devices[0].Slaves.FirstOrDefault(s => s.Address == slaveAddress);
          if (slave == null) return false;
          var a = slave.MdpData.Slots.FirstOrDefault(s => s.Nr == srcSlotNr);
          if (a == null) return false;
          var b = slave.MdpData.Slots.FirstOrDefault(s => s.Nr == dstSlotNr);
          if (b == null) return false;
          if (!slave.MdpData.MoveModule(a, b)) return false;
        }
        else if (entry.Cmd == EcCmd.ECopyModule)
        {
          // Uses the same argument layout as EMoveModule, but copies the module instead of moving
          // it.
          var slaveAddress = uint.Parse(entry.Args[0]);
          var srcSlotNr = uint.Parse(entry.Args[1]);
          var dstSlotNr = uint.Parse(entry.Args[2]);
          var slave = appInstance.Configuration.Devices[0].Slaves.FirstOrDefault(s => s.Address == slaveAddress);
          if (slave == null) return false;
          var a = slave.MdpData.Slots.FirstOrDefault(s => s.Nr == srcSlotNr);
          if (a == null) return false;
          var b = slave.MdpData.Slots.FirstOrDefault(s => s.Nr == dstSlotNr);
          if (b == null) return false;
          if (!slave.MdpData.CopyModule(a, b)) return false;
        }
        else if (entry.Cmd == EcCmd.EChangePdoAssignment)
        {
          var slaveAddress = uint.Parse(entry.Args[0]);
          var pdoIndex = uint.Parse(entry.Args[1]);
          // "1" means assigned; any other number means unassigned.
          var val = uint.Parse(entry.Args[2]) == 1;
          var slave = appInstance.Configuration.Devices[0].Slaves.FirstOrDefault(s => s.Address == slaveAddress);
          if (slave == null) return false;
          var pdo = slave.PdosData.Pdos.FirstOrDefault(s => s.Index == pdoIndex);
          if (pdo == null) return false;
          if(!slave.PdosData.ChangeAssignment(pdo, val, false)) return false;
        }
        else throw new NotImplementedException();
      }
      return true;
    }

    public static void Rec(EcCmd cmd, Func<object[]> func)
    {
    }

    public static void Gen(string eni)
    {
    }

    /// <summary>
    /// Returns without doing anything when AssertArgument reports a null action; otherwise runs the
    /// action once.
    /// </summary>
    public static void Perf(string fname, Action action)
    {
      if (InternalError.AssertArgument(action != null, "EcTestScriptManager.Perf: action is null!")) return;

      action();
    }

    /// <summary>
    /// Example: [3, 5] becomes "3,5"; an empty sequence becomes "". Returns null when the argument
    /// check reports a problem.
    /// </summary>
    public static string ConvertList(IEnumerable data)
    {
      if (InternalError.AssertListArgument(data, "EcTestScriptManager.ConvertList: data is null!")) return null;

      var retVal = "";
      foreach (var element in data)
      {
        retVal += element;
        retVal += ",";
      }
      return retVal.TrimEnd(',');
    }

    /// <summary>
    /// Reverses the other overload: "3,5" becomes ["3", "5"], and "" becomes an empty list rather
    /// than [""]. A null input returns null, which makes the Select in Play throw.
    /// </summary>
    public static IEnumerable<string> ConvertList(string data)
    {
      if (InternalError.AssertArgument(data != null, "EcTestScriptManager.ConvertList: data is null!")) return null;

      var retVal = new List<string>();

      if (data.Length == 0) return retVal;
      foreach (var element in data.Split(','))
      {
        retVal.Add(element);
      }
      return retVal;
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Starts as EUnknown with an empty argument list until it is filled in.
    /// </summary>
    private class Entry
    {
      public Entry()
      {
        Cmd = EcCmd.EUnknown;
        Args = new List<string>();
      }

      /// <summary>
      /// Shows only the command, not its arguments.
      /// </summary>
      public override string ToString()
      {
        return Cmd.ToString();
      }

      public EcCmd Cmd { get; set; }
      public List<string> Args { get; set; }
    }

    #endregion
  }
}
