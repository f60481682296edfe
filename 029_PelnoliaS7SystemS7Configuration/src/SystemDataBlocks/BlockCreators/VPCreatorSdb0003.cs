/*
 * Builds the byte stream of a type 0003 system data block by taking the base block stream and
 * appending module address records, component info records and a trailer. The two private builders
 * each store their data and its length on the block as well as returning it. CreateBinaryStream
 * then reads those stored lengths back and patches them into the header bytes, so each builder
 * must run before its length is patched. The order is parameter data, then component data, then
 * trailer, and the total length is written last.
 */
using System.Linq;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.S7System;
using Pelnolia.S7System.S7Configuration.Data;
using VPFunctions = Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators {
  internal static class VPCreatorSdb0003 {
    #region methods

    /// <summary>
    /// If the block is not a VPS7SystemDataBlock0003, the base stream is returned unchanged.
    /// </summary>
    internal static byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb) {
      var sdb0003 = sdb as VPS7SystemDataBlock0003;
      var binary = VPBaseCreatorSdb.CreateBinaryStream(sdb);
      if (sdb0003 != null) {
        // Both lengths are reset first because the builders return early without setting them when
        // the owner is not a VPCpu300Device, so stale values would otherwise be written.
        sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
        sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;
        binary = VPFunctions.GeneralFunctions.AddByteArray(new[]{binary, CreateModuleAddressInformations(sdb0003)});
        // Writes the parameter length just set by CreateModuleAddressInformations into bytes 34
        // and 35, Byte1 before Byte0.
        VPFunctions.ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
        binary[30 + 4] = VPFunctions.ByteHelper.Instance.Byte1;
        binary[30 + 5] = VPFunctions.ByteHelper.Instance.Byte0;
        binary = VPFunctions.GeneralFunctions.AddByteArray(new[]{binary, CreateBinaryForComponentInfos(sdb0003)});
        // Same scheme for the component data length, into bytes 30 and 31.
        VPFunctions.ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtComponentsData;
        binary[26 + 4] = VPFunctions.ByteHelper.Instance.Byte1;
        binary[26 + 5] = VPFunctions.ByteHelper.Instance.Byte0;
        sdb.TrailBlock.WithStep7String = false;
        ((VPSDBTrailBlock) sdb.TrailBlock).TrailType = VPSDBTrailBlock.VPTrailTypes.Sdb0003Trail;
        binary = VPFunctions.GeneralFunctions.AddByteArray(new[] {binary, sdb.TrailBlock.CreateBinaryStream()});
        // The total length is taken after the trailer is appended, so bytes 8 to 11 cover the
        // whole stream, including the trailer.
        VPFunctions.ByteHelper.Instance.Integer0 = binary.Length;
        binary[8] = VPFunctions.ByteHelper.Instance.Byte3;
        binary[9] = VPFunctions.ByteHelper.Instance.Byte2;
        binary[10] = VPFunctions.ByteHelper.Instance.Byte1;
        binary[11] = VPFunctions.ByteHelper.Instance.Byte0;
        sdb.Header.ByteLenght = binary.Length;
        sdb.Stream = binary;
      }
      return binary;
    }

    /// <summary>
    /// Each record is appended to the output and also parsed back into
    /// ParameterBlock.ModulAdressInfos, so both stay in step, and cmpCounter counts them. Which
    /// records are written, and in what order, depends on CpuConfigClass.
    /// </summary>
    private static byte[] CreateModuleAddressInformations(VPS7SystemDataBlock sdb) {
      var binary = new VPFunctions.VPBinary();
      // 1. Modulinformationen, die bei S7-416 wegfallen können.
      var device = sdb.ItemOwner.ItemOwner.ItemOwner as VPCpu300Device;
      // Early return leaves ParameterBlock and the parameter length untouched.
      if (device == null) {return binary.Bytes;}
      var cmpCounter = 0;
      // Two-byte placeholder ahead of the records; the count is written at position 0 once all
      // records are known.
      binary.AppendTwoBytes(0);
      // ElementAt throws if CpuComponents is empty.
      var cpu = device.CpuComponents.ElementAt(0) as VPComponentCpu;
      if (cpu != null) {
        // A fresh collection on every call, so rebuilding does not accumulate records.
        sdb.ParameterBlock.ModulAdressInfos = new VPS7ModuleAdressInfos();
        if (cpu.CpuConfigClass == 2) {
          // Default address 2046 is replaced by the first PROFINET CP's VBus input address, or, if
          // there is none, by the first EtherCAT CP's. For example, with no PROFINET CP and an
          // EtherCAT CP at input address X, the record uses X.
          var logAdressVBus = 2046; {
            var firstCP = cpu.OnBoardCps.FirstOrDefault(cp => cp.ItemData.ItemGroup.Value == "PROFINET");
            if (firstCP != null) {logAdressVBus = firstCP.OnBoardValues.VBusInputAdress;}
            else {
              var firstECATCP = cpu.OnBoardCps.FirstOrDefault(cp => cp.ItemData.ItemGroup.Value == "EtherCAT");
              if (firstECATCP != null) {logAdressVBus = firstECATCP.OnBoardValues.VBusInputAdress;}
            }
          }
          var binaryECAT = new VPS7ModuleAdressInfo{
            ByteLenght = 0, ChildSlotNumber = 2,
            LogicalAdress = logAdressVBus, ModuleType = 1,
            ProcessAlarmOb = 40, RackNumber = 0,
            SlotNumber = 2, SlotWidht = 1, TypeCode = 0xA7C4}.CreateStream(true);
          binary.AppendBytes(binaryECAT);
          sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binaryECAT, 0, true));
          cmpCounter++;
          // The second fixed record defaults to 2045 and takes the first Profibus CP's address if
          // one exists. Both fixed records use slot 2, with child slots 2 and 1.
          logAdressVBus = 2045;
          var firstPROFIBUSCP = cpu.OnBoardCps.FirstOrDefault(cp => cp.ItemData.ItemGroup.Value == "Profibus");
          if (firstPROFIBUSCP != null) {logAdressVBus = firstPROFIBUSCP.OnBoardValues.VBusInputAdress;}
          var binaryPROFIBUS = new VPS7ModuleAdressInfo{
            ByteLenght = 0,
            ChildSlotNumber = 1, LogicalAdress = logAdressVBus, ModuleType = 0,
            ProcessAlarmOb = 40, RackNumber = 0,
            SlotNumber = 2, SlotWidht = 1, TypeCode = 0xC4C0}.CreateStream(true);
          binary.AppendBytes(binaryPROFIBUS);
          sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binaryPROFIBUS, 0, true));
          cmpCounter++;
        } else if (cpu.CpuConfigClass == 20) {     // S7-416F-3PN/DP
          // Order for this class: input IOs, the CP at child slot 1, the CP at child slot 2, then
          // output IOs.
          foreach (IVPElementIo vbusIoItem in cpu.OnBoardVbusIos.Where(item => item.ByteSizeInput != 0)) {
            var binVBusItem = VPS7ModuleAdressInfo.Instance.CreateStream(vbusIoItem, cpu, false);
            sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binVBusItem, 0, true));
            binary.AppendBytes(binVBusItem);
            cmpCounter++;
          }
          var firstECATCP = cpu.OnBoardCps.FirstOrDefault(cp => cp.OnBoardValues.VBusChildSlot == 1);
          if (firstECATCP != null) {
            var binECAT = VPS7ModuleAdressInfo.Instance.CreateStream(firstECATCP, cpu, false);
            sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binECAT, 0, true));
            binary.AppendBytes(binECAT);
            cmpCounter++;
          }
          firstECATCP = cpu.OnBoardCps.FirstOrDefault(cp => cp.OnBoardValues.VBusChildSlot == 2);
          if (firstECATCP != null) {
            // This sets ModulType on the CP model itself before its record is built, so the change
            // persists after this call.
            firstECATCP.OnBoardValues.ModulType = 1;
            var binECAT = VPS7ModuleAdressInfo.Instance.CreateStream(firstECATCP, cpu, false);
            sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binECAT, 0, true));
            binary.AppendBytes(binECAT);
            cmpCounter++;
          }
          foreach (IVPElementIo vbusIoItem in cpu.OnBoardVbusIos.Where(item => item.ByteSizeOutput != 0)) {
            var binVBusItem = VPS7ModuleAdressInfo.Instance.CreateStream(vbusIoItem, cpu, true);
            sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binVBusItem, 0, true));
            binary.AppendBytes(binVBusItem);
            cmpCounter++;
          }
        } else if (cpu.CpuConfigClass == 21) {     // S7-416F-3PN/DP MV
          // Same as class 20 but without the VBus IO records.
          var firstECATCP = cpu.OnBoardCps.FirstOrDefault(cp => cp.OnBoardValues.VBusChildSlot == 1);
          if (firstECATCP != null) {
            var binECAT = VPS7ModuleAdressInfo.Instance.CreateStream(firstECATCP, cpu, false);
            sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binECAT, 0, true));
            binary.AppendBytes(binECAT);
            cmpCounter++;
          }
          firstECATCP = cpu.OnBoardCps.FirstOrDefault(cp => cp.OnBoardValues.VBusChildSlot == 2);
          if (firstECATCP != null) {
            firstECATCP.OnBoardValues.ModulType = 1;
            var binECAT = VPS7ModuleAdressInfo.Instance.CreateStream(firstECATCP, cpu, false);
            sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binECAT, 0, true));
            binary.AppendBytes(binECAT);
            cmpCounter++;
          }
        } else {
          // Input IOs are written before the CPs and output IOs after them; the boolean passed to
          // CreateStream is false for inputs and true for outputs.
          foreach (IVPElementIo vbusIoItem in cpu.OnBoardVbusIos) {
            if (vbusIoItem.ByteSizeInput != 0) {
              var binVBusItem = VPS7ModuleAdressInfo.Instance.CreateStream(vbusIoItem, cpu, false);
              sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binVBusItem, 0, true));
              binary.AppendBytes(binVBusItem);
              cmpCounter++;
            }
          }
          // Virtual CPs are skipped. OrderBy is stable, so the prior Reverse makes CPs sharing a
          // VBusChildSlot come out in the reverse of their OnBoardCps order.
          foreach (IVPElementCp cp in cpu.OnBoardCps.Reverse().Where(onBoardElem => onBoardElem.IsVirtuellCpElement == false).OrderBy(i => i.OnBoardValues.VBusChildSlot)) {
            var binCp = VPS7ModuleAdressInfo.Instance.CreateStream(cp, cpu, false);
            sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binCp, 0, true));
            binary.AppendBytes(binCp);
            cmpCounter++;
          }
          foreach (IVPElementIo vbusIoItem in cpu.OnBoardVbusIos) {
            if (vbusIoItem.ByteSizeOutput != 0) {
              var binVBusItem = VPS7ModuleAdressInfo.Instance.CreateStream(vbusIoItem, cpu, true);
              sdb.ParameterBlock.ModulAdressInfos.Add(new VPS7ModuleAdressInfo(binVBusItem, 0, true));
              binary.AppendBytes(binVBusItem);
              cmpCounter++;
            }
          }
        }
      }
      // A CPU that is not a VPComponentCpu, or a branch that finds nothing, still produces a count
      // of 0.
      binary.InsertTwoBytes(0, cmpCounter);
      sdb.ParameterBlock.CountOfModules = (ushort) cmpCounter;
      // CreateBinaryStream reads this length back to patch the header.
      sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort) binary.Length;
      sdb.ParameterBlock.ParameterStream = binary.Bytes;
      return binary.Bytes;
    }

    /// <summary>
    /// The first entry is always a 12-byte rack record whose first three bytes are 12, 86 and 1,
    /// with the rest zero, so the count is at least 1 whenever the owner is a VPCpu300Device.
    /// </summary>
    private static byte[] CreateBinaryForComponentInfos(VPS7SystemDataBlock0003 sdb) {
      var binary = new VPFunctions.VPBinary();
      var device = sdb.ItemOwner.ItemOwner.ItemOwner as VPCpu300Device;
      if (device == null) {return binary.Bytes;}
      var cmpCounter = 0; {
        binary.AppendTwoBytes(0);
        // aktueller Baugruppenstand des Racks Rack
        var header = new byte[12];
        header[0] = 12; header[1] = 86; header[2] = 1;
        binary.AppendBytes(header); // 12 86 01
        cmpCounter++;
        var cpu = device.CpuComponents.ElementAt(0) as VPComponentCpu;
        if (cpu != null) {
          // One record per non-virtual CP, in OnBoardCps order with no sorting, unlike the address
          // records.
          foreach (IVPElementCp cp in cpu.OnBoardCps.Where(onBoardElem => onBoardElem.IsVirtuellCpElement == false)) {
            binary.AppendBytes(VPS7BaugruppenInfo.Instance.CreateStream(cp, cpu));
            cmpCounter++;
          }
        }
      }
      // Stream bilden und zurückliefern
      binary.InsertTwoBytes(0, cmpCounter);
      // Read back by CreateBinaryStream for the header bytes 30 and 31.
      sdb.SystemBlockHeader.ByteLenghtComponentsData = (ushort) binary.Length;
      sdb.ComponentBlock.ComponentInfoStream = binary.Bytes;
      return binary.Bytes;
    }
    #endregion
  } 
}
