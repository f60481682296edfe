/*
 * Builds and parses a nested configuration record: interface blocks grouped by API, each holding
 * slot blocks, each holding subslot blocks. CreateBinary calls BuildConfig, which reads the owning
 * block's PN device and turns the head station, its modules and their submodules into subslot
 * records. These are grouped into slot blocks by API, slot and ident number, and the slots into
 * interface blocks by API with rising start addresses. CreateBinary then writes the tree field by
 * field, pads it and puts the total length at position zero. ExtractBinaryStream reads the same
 * layout back into InterfaceBlocks, CompareTo reports differences to the owner's compare message
 * builder, and ToExtendedString dumps the tree as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// Repräsentiert den 2003er SystemDatenBlock (Sollausbau). 
    /// </summary>
    internal class VPSdb2003ExpectedSubmodulesBlock : VPSdb2003BaseSubBlock
    {
         /// <summary>
         /// Number of interface blocks as read by ExtractBinaryStream. BuildConfig does not set it,
         /// and CreateBinary writes InterfaceBlocks.Count instead, so after a build this value can
         /// differ from the list.
         /// </summary>
         public ushort CountOfInterfaceBlocks { get; set; }

        /// <summary>
        /// Top level of the tree: one entry per distinct API, each holding its slot blocks, which
        /// hold their subslot blocks. It stays null until BuildConfig or ExtractBinaryStream
        /// assigns a new list.
        /// </summary>
        public List<VPSdb2003InterfaceBlock> InterfaceBlocks { get; set; }
        /// <summary>
        /// Sets the block version that CreateBinary writes to 1.2; ExtractBinaryStream overwrites
        /// both bytes with the values found in the stream.
        /// </summary>
        public VPSdb2003ExpectedSubmodulesBlock()
        {
            this.BlockVersionMajor = 1;
            this.BlockVersionMinor = 2;
        }

        /// <summary>
        /// Writes the header, then the tree rebuilt by BuildConfig, then padding. The total length
        /// goes in last, at position zero, because it is only known once every other byte has been
        /// appended.
        /// </summary>
        public override byte[] CreateBinary()
        {
            // The base class's default header goes first; the reserved word and the version bytes
            // follow it.
            this.CreateBinaryDefault();

            this.Binary.AppendTwoBytes(0x0000);   //reserviert

            this.Binary.AppendByte(this.BlockVersionMajor);
            this.Binary.AppendByte(this.BlockVersionMinor);
            this.Binary.AppendZeroBytes(2); //reserviert

            // BuildConfig returns false when the owner is not a VPS7SystemDataBlock2003 or has no
            // PN device. In that case the whole interface section, including its count, is left
            // out, and only the header and padding are written.
            if (this.BuildConfig())
            {
                this.Binary.AppendTwoBytes((ushort)this.InterfaceBlocks.Count);
                foreach (var iBlk in this.InterfaceBlocks)
                {
                    // Each interface record holds the API as four bytes, two reserved zero bytes,
                    // then the slot count.
                    this.Binary.AppendFourBytes((int)iBlk.CurrentApi);
                    this.Binary.AppendZeroBytes(2);
                    this.Binary.AppendTwoBytes((ushort)iBlk.SlotBlocks.Count);
                    foreach (var slBlk in iBlk.SlotBlocks)
                    {
                        // Remembers where this slot record begins so its real size can be measured
                        // once all its subslots are written. Example: a slot with one input
                        // subslot has 20 bytes of slot header plus 24 bytes of subslot, so the
                        // measured value is 44; an in/output subslot adds another 12 bytes.
                        int startPosLength = this.Binary.Length;
                        // Written from the slot's own Length property; the measured size is put at
                        // startPosLength after the subslots.
                        this.Binary.AppendTwoBytes(slBlk.Length);
                        this.Binary.AppendByte(slBlk.BlockVersionMajor);
                        this.Binary.AppendByte(slBlk.BlockVersionMinor);
                        this.Binary.AppendTwoBytes(slBlk.SlotNumber);
                        this.Binary.AppendZeroBytes(2);
                        // In an unchecked context, the (int) casts on uint values keep the bit
                        // pattern, so values above int.MaxValue still go out as the same four
                        // bytes.
                        this.Binary.AppendFourBytes((int)slBlk.IdentNumber);
                        this.Binary.AppendTwoBytes(slBlk.Properties);
                        this.Binary.AppendFourBytes((int)slBlk.StartAddress);
                        this.Binary.AppendTwoBytes((ushort)slBlk.SubSlotBlocks.Count);
                        foreach (var subSlotBlk in slBlk.SubSlotBlocks)
                        {
                            this.Binary.AppendTwoBytes(subSlotBlk.SubSlotNumber);
                            this.Binary.AppendZeroBytes(2);
                            this.Binary.AppendFourBytes((int)subSlotBlk.IdentNumber);
                            this.Binary.AppendTwoBytes(subSlotBlk.IoType);
                            this.Binary.AppendZeroBytes(2);
                            this.Binary.AppendTwoBytes(subSlotBlk.DataDescription1);
                            this.Binary.AppendTwoBytes(subSlotBlk.DataLength1);
                            this.Binary.AppendTwoBytes(subSlotBlk.DataLengthIops1);
                            this.Binary.AppendTwoBytes(subSlotBlk.DataLengthIocs1);
                            this.Binary.AppendZeroBytes(4);
                            // Only in/output subslots carry the second data description, which
                            // grows the record from 24 to 36 bytes. ExtractBinaryStream applies
                            // the same test to decide whether to read it.
                            if (subSlotBlk.IoType == (ushort)EVPPnDeviceModuleIoTypes.InOutputModule)
                            {
                                this.Binary.AppendTwoBytes(subSlotBlk.DataDescription2);
                                this.Binary.AppendTwoBytes(subSlotBlk.DataLength2);
                                this.Binary.AppendTwoBytes(subSlotBlk.DataLengthIops2);
                                this.Binary.AppendTwoBytes(subSlotBlk.DataLengthIocs2);
                                this.Binary.AppendZeroBytes(4);
                            }
                        }
                        // Writes the measured slot size, from the record start to the current end,
                        // at the record start. This needs the whole slot, including all its
                        // subslots, to be appended first.
                        this.Binary.InsertTwoBytes(startPosLength, this.Binary.Length - startPosLength);
                    }
                }
            }
            // Pads with the number of zero bytes CalcFillBytes returns for the current length and
            // the value 8. It runs twice, each time on the updated length.
            ushort fillBytes = S7System.S7Configuration.VPS7SystemDataSubBlock.CalcFillBytes(this.Binary.Length, 8, true);
            this.Binary.AppendZeroBytes(fillBytes);

            fillBytes = S7System.S7Configuration.VPS7SystemDataSubBlock.CalcFillBytes(this.Binary.Length, 8, true);
            this.Binary.AppendZeroBytes(fillBytes);

            // The length of everything appended so far goes to position zero after the padding, so
            // the padding is counted in it.
            this.Binary.InsertTwoBytes(0, this.Binary.Length);

            // Returns the base class's Bytes rather than Binary itself.
            return this.Bytes;
        }

        /// <summary>
        /// Reads the layout written by CreateBinary back into InterfaceBlocks. It returns the size
        /// reported by the base class, not the number of bytes consumed here. Every read uses
        /// pre-increment, so workPos always points at the last byte read.
        /// </summary>
        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            int size = base.ExtractBinaryStream(stream, pos);
            // Starting at pos + 1 makes the first pre-increment read pos + 2. So the major version
            // is at pos + 2, the minor at pos + 3, two bytes are skipped, and the interface count
            // is at pos + 6 and pos + 7.
            int workPos = pos + 1;

            this.BlockVersionMajor = stream[++workPos];
            this.BlockVersionMinor = stream[++workPos];
            workPos += 2;

            // MakeUShortRev builds two-byte values from the bytes in stream order. No bounds are
            // checked, so a stream shorter than its counts announce throws
            // IndexOutOfRangeException.
            this.CountOfInterfaceBlocks = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);

            // Replaces any earlier tree; with a count of zero the list stays empty.
            this.InterfaceBlocks = new List<VPSdb2003InterfaceBlock>();
            for (int i = 0; i < this.CountOfInterfaceBlocks; i++)
            {
                // The API appears once per interface record in the stream, so it is copied onto
                // the Api of every slot block read below.
                uint currentApi = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUInt32Rev(stream[++workPos], stream[++workPos], stream[++workPos], stream[++workPos]);
                workPos += 2;

                var itBlock = new VPSdb2003InterfaceBlock() { SlotBlocks = new List<VPSdb2003SlotBlock>() };
                itBlock.CountOfSlotBlocks = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                this.InterfaceBlocks.Add(itBlock);
                for (int j = 0; j < itBlock.CountOfSlotBlocks; j++)
                {
                    var slBlock = new VPSdb2003SlotBlock();
                    itBlock.SlotBlocks.Add(slBlock);
                    slBlock.Api = currentApi;
                    // The slot's own length field is stored as read and not used to skip bytes.
                    // The reader advances by walking the fixed fields and the subslot count.
                    slBlock.Length = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                    slBlock.BlockVersionMajor = stream[++workPos];
                    slBlock.BlockVersionMinor = stream[++workPos];
                    slBlock.SlotNumber = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                    workPos += 2;
                    slBlock.IdentNumber = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUInt32Rev(stream[++workPos], stream[++workPos], stream[++workPos], stream[++workPos]);
                    slBlock.Properties = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                    slBlock.StartAddress = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUInt32Rev(stream[++workPos], stream[++workPos], stream[++workPos], stream[++workPos]);
                    slBlock.SubSlotBlocks = new List<VPSdb2003SubSlotBlock>();
                    slBlock.CountOfSubModules = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                    // Each subslot takes 24 bytes, or 36 when IoType marks an in/output module,
                    // matching the writer.
                    for (int k = 0; k < slBlock.CountOfSubModules; k++)
                    {
                        var subSlBlock = new VPSdb2003SubSlotBlock();
                        slBlock.SubSlotBlocks.Add(subSlBlock);
                        subSlBlock.SubSlotNumber = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                        workPos += 2;
                        subSlBlock.IdentNumber = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUInt32Rev(stream[++workPos], stream[++workPos], stream[++workPos], stream[++workPos]);
                        subSlBlock.IoType = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                        workPos += 2;
                        subSlBlock.DataDescription1 = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                        subSlBlock.DataLength1 = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                        subSlBlock.DataLengthIops1 = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                        subSlBlock.DataLengthIocs1 = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                        // Four reserved bytes end the first data description.
                        workPos += 4;
                        if (subSlBlock.IoType == (ushort)EVPPnDeviceModuleIoTypes.InOutputModule)
                        {
                            subSlBlock.DataDescription2 = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                            subSlBlock.DataLength2 = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                            subSlBlock.DataLengthIops2 = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                            subSlBlock.DataLengthIocs2 = Pelnolia.VPSystem.VPFunctions.ByteHelper.Instance.MakeUShortRev(stream[++workPos], stream[++workPos]);
                            workPos += 4;
                        }
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Rebuilds InterfaceBlocks from the owner's PN device and returns true. It returns false,
        /// without touching the list, when no device is available. Slot blocks are collected in a
        /// flat list, head station first and then each module in order; CreateInterfaceBlocks
        /// groups them by API at the end.
        /// </summary>
        private bool BuildConfig()
        {
            var sdb2003 = this.Owner as VPS7SystemDataBlock2003;
            if (sdb2003 == null || sdb2003.PnDevice == null)
                return false;

            // A fresh list on each call, so repeated CreateBinary calls do not append duplicates.
            this.InterfaceBlocks = new List<VPSdb2003InterfaceBlock>();

            var slotBlocks = new List<VPSdb2003SlotBlock>();
            // The base from which CreateInterfaceBlocks counts up slot start addresses. It is
            // passed by value, so the increments there do not change this local.
            uint currentStartAddress = sdb2003.PnDevice.AccessPointItem.InterfaceStartAddress;

            this.AppendHeadStation(sdb2003, slotBlocks, currentStartAddress);

            if (sdb2003.PnDevice.Modules != null)
            {
                foreach (var moduleItem in sdb2003.PnDevice.Modules)
                {
                    // Modules without submodules are skipped entirely, including their
                    // system-defined submodules.
                    if (moduleItem.SubModules != null && moduleItem.SubModules.Any())
                    {
                        // The slot block is created up front with the API of the first submodule.
                        // AddToSlotBlocksList then finds it for every submodule with that API and
                        // the same slot and ident number. Submodules with another API land in
                        // separate slot blocks for the same slot.
                        slotBlocks.Add(
                            new VPSdb2003SlotBlock()
                                {
                                    Api = moduleItem.SubModules.First().GsdmlSubModule.Api,
                                    SlotNumber = (ushort)moduleItem.Slot,
                                    IdentNumber = moduleItem.ModuleItem.ModuleIdentNumberAsValue,
                                    Properties = 0,
                                    BlockVersionMajor = 0x01,
                                    BlockVersionMinor = 0x00,
                                    SubSlotBlocks = new List<VPSdb2003SubSlotBlock>()
                                });

                        foreach (var sm in moduleItem.SubModules)
                        {
                            var subSlot = new VPSdb2003SubSlotBlock()
                                {
                                    SubSlotNumber = (ushort)sm.ChildSlot,
                                    IdentNumber = sm.GsdmlSubModule.SubmoduleIdentNumberAsValue,
                                    IoType = (ushort)sm.IoType,
                                    DataDescription1 = 0x0001,
                                    DataLengthIocs1 = 0x0001,
                                    DataLengthIops1 = 0x0001,
                                };

                            // A diagnostic-address submodule goes out as a no-data subslot with
                            // both lengths zero, whatever its own IoType says.
                            if (sm.GsdmlSubModule.IoData.IsDiagnosticAddress)
                            {
                                subSlot.IoType = (ushort)EVPPnDeviceModuleIoTypes.NoDataModule;
                                subSlot.DataLength1 = 0;
                                subSlot.DataLength2 = 0;
                            }
                            else
                            {
                                // NoDataModule shares the input branch, so it gets ByteSizeInput
                                // as DataLength1; any other IoType value keeps DataLength1 at
                                // zero. In an unchecked context, the (ushort) casts keep only the
                                // low 16 bits of sizes above 65535.
                                switch (sm.IoType)
                                {
                                    case EVPPnDeviceModuleIoTypes.NoDataModule:
                                    case EVPPnDeviceModuleIoTypes.InputModule:
                                        subSlot.DataLength1 = (ushort)sm.ByteSizeInput;
                                        subSlot.DataDescription1 = 0x0001;
                                        break;
                                    case EVPPnDeviceModuleIoTypes.OutputModule:
                                        subSlot.DataLength1 = (ushort)sm.ByteSizeOutput;
                                        // Output data uses description 0 and input uses 1.
                                        // In/output subslots carry both, input in set 1 and output
                                        // in set 2.
                                        subSlot.DataDescription1 = 0x0000;
                                        break;
                                    case EVPPnDeviceModuleIoTypes.InOutputModule:
                                        subSlot.DataDescription1 = 0x0001;
                                        subSlot.DataDescription2 = 0x0000;
                                        subSlot.DataLength1 = (ushort)sm.ByteSizeInput;
                                        subSlot.DataLength2 = (ushort)sm.ByteSizeOutput;
                                        subSlot.DataLengthIocs2 = 0x0001;
                                        subSlot.DataLengthIops2 = 0x0001;
                                        break;
                                }
                            }

                            this.AddToSlotBlocksList(slotBlocks, subSlot, sm.GsdmlSubModule.Api, moduleItem.Slot, moduleItem.ModuleItem.ModuleIdentNumberAsValue);                                            
                        }

                        //append systemDefined
                        foreach (var sdi in moduleItem.ModuleItem.SystemDefinedSubmoduleItems)
                        {
                            var subSlot = this.CreateSystemDefinedSubmoduleItem(
                                (ushort)sdi.SubslotNumberAsValue,
                                sdi.SubmoduleIdentNumberAsValue);

                            // System-defined submodules are always added with API 0. On a module
                            // whose submodules use another API, they form an extra slot block and
                            // later an extra interface block.
                            this.AddToSlotBlocksList(slotBlocks, subSlot, 0, moduleItem.Slot, moduleItem.ModuleItem.ModuleIdentNumberAsValue);                   
                        }
                        
                    }
                }
            }

            // Start addresses are assigned and slots grouped by API only after every slot has been
            // collected, so the address order follows the collection order.
            this.CreateInterfaceBlocks(slotBlocks, currentStartAddress);

            return true;
        }

        /// <summary>
        /// Builds a subslot with no bus data: type NoDataModule and length zero, with the same
        /// description and status lengths of 1 as ordinary subslots.
        /// </summary>
        private VPSdb2003SubSlotBlock CreateSystemDefinedSubmoduleItem(ushort subslotNumberAsValue, uint submoduleIdentNumberAsValue)
        {
            // System defined module items have never any data on bus.
            return new VPSdb2003SubSlotBlock()
            {
                SubSlotNumber = subslotNumberAsValue,
                IdentNumber = submoduleIdentNumberAsValue,
                IoType = (ushort)EVPPnDeviceModuleIoTypes.NoDataModule,
                DataDescription1 = 1,
                DataLength1 = 0,
                DataLengthIocs1 = 1,
                DataLengthIops1 = 1,
            };
        }

        /// <summary>
        /// Adds the subslot to the first slot block whose API, ident number and slot number all
        /// match. Otherwise it opens a new slot block, version 1.0 with properties 0, at the end of
        /// the list. Subslots keep their insertion order within a slot, and duplicate subslot
        /// numbers are not detected.
        /// </summary>
        private void AddToSlotBlocksList(List<VPSdb2003SlotBlock> slotBlocks, VPSdb2003SubSlotBlock subSlot, uint api, int slotNo, uint identNo)
        {
            // slotNo is cast to ushort for the comparison just as it is when stored, so slot
            // numbers that differ only above bit 15 count as equal.
            var exSlotBlock = slotBlocks.FirstOrDefault(t => t.Api == api && t.IdentNumber == identNo && t.SlotNumber == (ushort)slotNo);
            if (exSlotBlock != null)
            {
                exSlotBlock.SubSlotBlocks.Add(subSlot);
            }
            else
            {
                var addSlot = new VPSdb2003SlotBlock()
                    {
                        Api = api,
                        SlotNumber = (ushort)slotNo,
                        IdentNumber = identNo,
                        Properties = 0,
                        BlockVersionMajor = 0x01,
                        BlockVersionMinor = 0x00,
                        SubSlotBlocks = new List<VPSdb2003SubSlotBlock>()
                    };

                addSlot.SubSlotBlocks.Add(subSlot);
                slotBlocks.Add(addSlot);
            }
        }

        /// <summary>
        /// Gives each slot a start address 0x10000 above the previous one and files it under the
        /// interface block for its API, creating that block on first use. Example: with an
        /// interface start address of 0x100, the first three slots get 0x10100, 0x20100 and 0x30100
        /// whatever their API. Interface blocks appear in the order their APIs are first met.
        /// </summary>
        private void CreateInterfaceBlocks(List<VPSdb2003SlotBlock> slotBlocks, uint currentStartAddress)
        {
            foreach (var slBlock in slotBlocks)
            {
                // Incremented before assignment, so even the first slot sits 0x10000 above the
                // base. In an unchecked context, uint arithmetic wraps on overflow.
                currentStartAddress += 65536U; // = 0x10000U;
                slBlock.StartAddress = currentStartAddress;
                var currentInterface = this.InterfaceBlocks.FirstOrDefault(t => t.CurrentApi == slBlock.Api);
                if (currentInterface != null)
                {
                    currentInterface.SlotBlocks.Add(slBlock);
                }
                else
                {
                    var interfaceBlock = new VPSdb2003InterfaceBlock()
                        {
                                SlotBlocks = new List<VPSdb2003SlotBlock>(),
                                CurrentApi = slBlock.Api
                        };
                    interfaceBlock.SlotBlocks.Add(slBlock);
                    this.InterfaceBlocks.Add(interfaceBlock);
                }
            }
        }


        /// <summary>
        /// Adds the access point's own subslots in three passes: its default submodules, its
        /// system-defined submodules whose ParameterizationDisallowed flag is false, and the
        /// device's own submodule sub-items. All three use the access point's module ident number.
        /// The first two use FixedInSlot as the slot number and the third uses the device's
        /// SlotNumber, so they share a slot block only when those numbers and the API agree.
        /// </summary>
        private void AppendHeadStation(VPS7SystemDataBlock2003 sdb2003, List<VPSdb2003SlotBlock> slotBlocks, uint currentStartAddress)
        {
            foreach (var sm in sdb2003.PnDevice.AccessPointItem.DefaultSubModuleItems)
            {
                // The defaults describe a subslot with IoType 0 and no data length; only the
                // in/output case below replaces them.
                var subSlot = new VPSdb2003SubSlotBlock()
                    {
                        SubSlotNumber = (ushort)sm.Item1,
                        IdentNumber = sm.Item2.SubmoduleIdentNumberAsValue,
                        IoType = 0x0000,
                        DataDescription1 = 0x0001,
                        DataLength1 = 0x0000,
                        DataLengthIocs1 = 0x0001,
                        DataLengthIops1 = 0x0001,
                    };

                // A default submodule with only input or only output data keeps IoType 0 and
                // DataLength1 0. Lengths are taken from the item's input and output lengths only
                // when both exist.
                if (sm.Item2.HasInputIoData() && sm.Item2.HasOutputIoData())
                {
                    subSlot.IoType = (ushort)EVPPnDeviceModuleIoTypes.InOutputModule;
                    subSlot.DataDescription1 = 0x0001;
                    subSlot.DataDescription2 = 0x0000;
                    subSlot.DataLength1 = sm.Item2.InputIoDataLength;
                    subSlot.DataLength2 = sm.Item2.OutputIoDataLength;
                    subSlot.DataLengthIocs2 = 0x0001;
                    subSlot.DataLengthIops2 = 0x0001;
                }

                this.AddToSlotBlocksList(slotBlocks, subSlot, sm.Item2.Api, (ushort)sdb2003.PnDevice.AccessPointItem.FixedInSlot, sdb2003.PnDevice.AccessPointItem.ModuleIdentNumber);            
            }

            //send AccesspointItem systemDefined
            var acSysDefItems = sdb2003.PnDevice.AccessPointItem.SystemDefinedSubmoduleItems.Where(m => m.ParameterizationDisallowed == false);
            foreach (var ai in acSysDefItems)
            {
                var subSlot = this.CreateSystemDefinedSubmoduleItem((ushort)ai.SubslotNumberAsValue, ai.SubmoduleIdentNumberAsValue);                            
                this.AddToSlotBlocksList(slotBlocks, subSlot, 0, (ushort)sdb2003.PnDevice.AccessPointItem.FixedInSlot, sdb2003.PnDevice.AccessPointItem.ModuleIdentNumber);     
            }

            // The device's sub-items are filtered by type, so other item kinds below it are
            // ignored.
            foreach (var submodule in ((Pelnolia.VPSystem.VPObjects.IVPItem)sdb2003.PnDevice).SubItems.OfType<IVPPnDeviceSubmodule>())
            {
                var subSlot = new VPSdb2003SubSlotBlock()
                {
                    SubSlotNumber = (ushort)submodule.ChildSlot,
                    IdentNumber = submodule.GsdmlSubModule.SubmoduleIdentNumberAsValue,
                    IoType = 0x0000,
                    DataDescription1 = 0x0001,
                    DataLength1 = 0x0000,
                    DataLengthIocs1 = 0x0001,
                    DataLengthIops1 = 0x0001,
                };

                // The three tests exclude each other; with both sizes zero none fires, and the
                // subslot keeps IoType 0 and length 0. Example: input 4 and output 0 gives
                // InputModule with DataLength1 4; input 4 and output 2 gives InOutputModule with
                // lengths 4 and 2.
                if (submodule.ByteSizeInput > 0 && submodule.ByteSizeOutput == 0)
                {
                    subSlot.IoType = (ushort)EVPPnDeviceModuleIoTypes.InputModule;
                    subSlot.DataLength1 = (ushort)submodule.ByteSizeInput;
                }

                if (submodule.ByteSizeInput == 0 && submodule.ByteSizeOutput > 0)
                {
                    subSlot.IoType = (ushort)EVPPnDeviceModuleIoTypes.OutputModule;
                    subSlot.DataLength1 = (ushort)submodule.ByteSizeOutput;
                }

                if (submodule.ByteSizeInput > 0 && submodule.ByteSizeOutput > 0)
                {
                    subSlot.IoType = (ushort)EVPPnDeviceModuleIoTypes.InOutputModule;
                    subSlot.DataDescription2 = 0x0000;
                    subSlot.DataLength1 = (ushort)submodule.ByteSizeInput;
                    subSlot.DataLength2 = (ushort)submodule.ByteSizeOutput;
                    subSlot.DataLengthIocs2 = 0x0001;
                    subSlot.DataLengthIops2 = 0x0001;
                }

                this.AddToSlotBlocksList(slotBlocks, subSlot, submodule.GsdmlSubModule.Api, sdb2003.PnDevice.SlotNumber, sdb2003.PnDevice.AccessPointItem.ModuleIdentNumber);               
            }
        }
        
        /// <summary>
        /// Returns the base comparison result unchanged; the walk below only adds text to the
        /// owner's compare message builder. It runs when the base result is false and the other
        /// block is of this type. Interface, slot and subslot blocks are paired by index, stopping
        /// at the shorter list, so extra entries on either side are not reported.
        /// </summary>
        internal override bool CompareTo(S7System.S7Configuration.VPS7SystemDataSubBlock compareBlock)
        {
            bool checkProp = base.CompareTo(compareBlock);            
            var compSdb2003 = compareBlock as VPSdb2003ExpectedSubmodulesBlock;

            if (checkProp == false && compSdb2003 != null)
            {
                string newMessage;

                // A count mismatch is reported through CompareMember. Writing any message casts
                // Owner to IS7BinaryComparer, which throws InvalidCastException if the owner does
                // not implement it.
                if (!CompareMember(nameof(CountOfInterfaceBlocks), this, compSdb2003, out newMessage))
                {
                    ((Pelnolia.S7System.Interfaces.IS7BinaryComparer)this.Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine(newMessage);
                }

                ((Pelnolia.S7System.Interfaces.IS7BinaryComparer)this.Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine($"InterfaceItems -- Count: {InterfaceBlocks.Count}");

                for (int i = 0; i < this.InterfaceBlocks.Count; i++)
                {
                    if (compSdb2003.InterfaceBlocks.Count < i+1)
                    {
                        break;
                    }

                    var iblk1 = this.InterfaceBlocks[i];
                    var iblk2 = compSdb2003.InterfaceBlocks[i];
                    
                    for (int j = 0; j < iblk1.SlotBlocks.Count; j++)
                    {
                        if (iblk2.SlotBlocks.Count < j + 1)
                        {
                            break;
                        }

                        // The StringBuilder created here is replaced by CompareObject's out
                        // argument, which supplies the slot's own field differences.
                        var slotMessageBuilder = new StringBuilder();
                        var slblk1 = iblk1.SlotBlocks[j];
                        var slblk2 = iblk2.SlotBlocks[j];

                        CompareObject(slblk1, slblk2, out slotMessageBuilder);
                        for (int n = 0; n < slblk1.SubSlotBlocks.Count; n++)
                        {
                            if (slblk2.SubSlotBlocks.Count < n + 1)
                            {
                                break;
                            }

                            var messageBuilder = new StringBuilder();
                            var subBlk1 = slblk1.SubSlotBlocks[n];
                            var subBlk2 = slblk2.SubSlotBlocks[n];
                            CompareObject(subBlk1, subBlk2, out messageBuilder);

                            // Subslot differences go under a 1-based SubSlot heading. The slot
                            // heading is written only when the slot or any of its subslots differ.
                            if (messageBuilder.Length > 0)
                            {
                                slotMessageBuilder.AppendLine();
                                slotMessageBuilder.AppendLine($"SubSlot: {n + 1}");
                                slotMessageBuilder.Append(messageBuilder);
                            }
                        }

                        if (slotMessageBuilder.Length > 0)
                        {
                            ((Pelnolia.S7System.Interfaces.IS7BinaryComparer)this.Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine();
                            ((Pelnolia.S7System.Interfaces.IS7BinaryComparer)this.Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine($"Slot: {j + 1}");
                            ((Pelnolia.S7System.Interfaces.IS7BinaryComparer)this.Owner).SdbCompareInformation.CompareMessageBuilder.Append(slotMessageBuilder);
                        }
                    }
                }
            }
            return checkProp;
        }

        /// <summary>
        /// Dumps the header values and the whole tree as text, one line per slot and one or two per
        /// subslot. InterfaceBlocks must already be filled by BuildConfig or ExtractBinaryStream,
        /// since a null list throws in the foreach.
        /// </summary>
        public override string ToExtendedString()
        {
            StringBuilder csvString = new StringBuilder();

            csvString.AppendLine(this.GetType().ToString());
            csvString.AppendLine("*********************************************************************************");
            csvString.AppendFormat("Länge - {0} - 0x{0:X4} Bytes", this.Length);
            csvString.AppendLine();
            csvString.AppendFormat("Startposition in SDB: {0} - 0x{0:X4}", this.StartPositionInSdb);
            csvString.AppendLine();
            csvString.AppendLine();
            csvString.AppendLine($"Block Version: {this.BlockVersionMajor}.{this.BlockVersionMinor}");
            // Prints CountOfInterfaceBlocks, which only ExtractBinaryStream fills, so after a
            // build it shows whatever value the property last held.
            csvString.AppendLine($"CountOfExpectedSubModules: {this.CountOfInterfaceBlocks}");
            foreach (var iBlk in this.InterfaceBlocks)
            {
                csvString.AppendLine("Interfaceblock:");
                foreach (var slotBlk in iBlk.SlotBlocks)
                {
                    csvString.AppendLine($"-- SubSlot ConfigItem [SlotNumber: {slotBlk.SlotNumber}, Id: 0x{slotBlk.IdentNumber:X8}, StartAdr: 0x{slotBlk.StartAddress:X}, Prop: {slotBlk.Properties}, Api: {slotBlk.Api}, Version:{slotBlk.BlockVersionMajor}.{slotBlk.BlockVersionMinor}]");

                    foreach (var subSlotBlk in slotBlk.SubSlotBlocks)
                    {
                        // SubSlotNumber and IdentNumber print as eight hex digits without a 0x
                        // prefix, while the slot line above uses a 0x prefix.
                        csvString.AppendLine($"---- SubModule [SubSlot: {subSlotBlk.SubSlotNumber:X8}, Id: {subSlotBlk.IdentNumber:X8}, IoType: {subSlotBlk.IoType}, Desc1: {subSlotBlk.DataDescription1}, L-Input1: {subSlotBlk.DataLength1}, IO-CS1: {subSlotBlk.DataLengthIocs1}, IO-PS1: {subSlotBlk.DataLengthIops1}]");
                        // In/output subslots get a second line with the second data description,
                        // matching the extra bytes in the binary.
                        if (subSlotBlk.IoType == (ushort)EVPPnDeviceModuleIoTypes.InOutputModule)
                        {
                            csvString.AppendLine($"---- SubModule [SubSlot: {subSlotBlk.SubSlotNumber:X8}, Id: {subSlotBlk.IdentNumber:X8}, IoType: {subSlotBlk.IoType}, Desc2: {subSlotBlk.DataDescription2}, L-Input2: {subSlotBlk.DataLength2}, IO-CS2: {subSlotBlk.DataLengthIocs2}, IO-PS2: {subSlotBlk.DataLengthIops2}]");
                        }
                    }
                }
            }

            return csvString.ToString();
        }
    }
}
