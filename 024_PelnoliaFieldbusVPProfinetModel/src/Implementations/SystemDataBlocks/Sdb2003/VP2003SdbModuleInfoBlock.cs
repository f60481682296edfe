/*
 * Builds and parses the module-information sub-block of an SDB 2003: a short header with the block
 * version, then a count and a list of entries, one per module information. CreateBinary takes the
 * entries from the owning VPS7SystemDataBlock2003's PnDevice, writes a 44-byte entry for each,
 * puts each entry's length at its front and the block's total length at the very front, and pads
 * the result using CalcFillBytes. ExtractBinaryStream reads the same entry layout back into new
 * VPSdb2003ModuleInformation objects, moving from entry to entry by each stored length and keeping
 * each entry's raw bytes in InfoStream. CompareTo uses those lists and raw streams to explain a
 * mismatch in the Owner's compare message, and ToExtendedString builds a debug dump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelnolia.Fieldbus.VPProfinet.Model;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// SDB 2003 ModuleInformation
    /// </summary>
    internal class VP2003SdbModuleInfoBlock : VPSdb2003BaseSubBlock
    {
        /// <summary>
        /// Gets or sets the number of module information.
        /// </summary>
        /// <value>
        /// The number of module information.
        /// </value>
        public ushort CountOfModuleInformations { get; set; }
        /// <summary>
        /// Gets or sets the IVPSdb2003ModuleInformation items.
        /// </summary>
        /// <value>
        /// The module informations.
        /// </value>
        public List<IVPSdb2003ModuleInformation> ModuleInformations { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VP2003SdbModuleInfoBlock" /> class.
        /// </summary>
        public VP2003SdbModuleInfoBlock()
        {
            // CreateBinary writes this 1.2 version into the header; ExtractBinaryStream overwrites
            // it with whatever the stream holds.
            BlockVersionMajor = 1;
            BlockVersionMinor = 2;
        }

        /// <summary>
        /// Creates the binary.
        /// </summary>
        /// <returns>Byte array</returns>
        public override byte[] CreateBinary()
        {
            base.CreateBinaryDefault();

            Binary.AppendTwoBytes(0x0000); //Reserved 0000 2

            Binary.AppendByte(BlockVersionMajor); //Block version high x
            Binary.AppendByte(BlockVersionMinor); //Block version low x

            // These two zero bytes take the place that ExtractBinaryStream skips as reserved
            // before it reads the entry count.
            Binary.AppendZeroBytes(2);            

            // Entries come only from the owner's device; if the owner is a different type or any
            // link is null, neither a count nor any entries are written, and ModuleInformations
            // keeps its previous value.
            VPS7SystemDataBlock2003 owner = Owner as VPS7SystemDataBlock2003;
            if (owner != null && owner.PnDevice != null && owner.PnDevice.ModuleInformations != null)
            {
                // This assigns the owner's list by reference, so later changes to the device's
                // list show through this property; CountOfModuleInformations is not updated here.
                ModuleInformations = owner.PnDevice.ModuleInformations;

                // The count is the size of the whole list, and entries of any other
                // IVPSdb2003ModuleInformation type are skipped by the loop below.
                Binary.AppendTwoBytes((ushort)ModuleInformations.Count);

                foreach (IVPSdb2003ModuleInformation info in ModuleInformations)
                {
                    VPSdb2003ModuleInformation moduleInformation = info as VPSdb2003ModuleInformation;
                    if (moduleInformation == null)
                    {
                        continue;
                    }

                    // The entry starts here; after the length is inserted at this position,
                    // IoAddress sits at entry offset 2, AlarmOb at 24 and IoType02 at 38, the
                    // offsets ExtractBinaryStream reads.
                    int startPosInfo = Binary.Length;
                    Binary.AppendTwoBytes(moduleInformation.IoAddress);
                    Binary.AppendTwoBytes(moduleInformation.SlotNumber);
                    Binary.AppendTwoBytes(moduleInformation.SubSlotNumber);
                    Binary.AppendTwoBytes(moduleInformation.DiagnosticAddress);
                    Binary.AppendTwoBytes(moduleInformation.DataLength);
                    Binary.AppendTwoBytes(moduleInformation.Const01);
                    Binary.AppendTwoBytes(moduleInformation.FrameOffsetEnd);                                                                 
                    Binary.AppendTwoBytes(moduleInformation.SlotIdentifier01);
                    Binary.AppendTwoBytes(moduleInformation.FrameOffsetPsCs);
                    Binary.AppendTwoBytes(moduleInformation.SlotIdentifier02);
                    Binary.AppendTwoBytes(moduleInformation.Const02);
                    Binary.AppendByte(moduleInformation.AlarmOb);
                    Binary.AppendByte(moduleInformation.TpaNoProfinet);

                    // When the flag is set, zero is written in place of
                    // ParameterOffsetInParameterBlock, so that property's value does not appear in
                    // the binary.
                    if (moduleInformation.OffsetToParmetersInParameterBlockZero)
                    {
                        Binary.AppendTwoBytes(0x0000);
                    }
                    else
                    {
                        Binary.AppendTwoBytes(moduleInformation.ParameterOffsetInParameterBlock); //Offset to Parmeters in parameter block

                    }
                    Binary.AppendTwoBytes(moduleInformation.DataLength2);                    
                    Binary.AppendTwoBytes(0x0000);//0 - reserved     
                    Binary.AppendTwoBytes(moduleInformation.Const03);
                    Binary.AppendTwoBytes(moduleInformation.IoType01);
                    // The extension offset is written only when HasParameterExtOffsetEntries is
                    // set; extraction reads this slot into
                    // ParameterOffsetInParameterExtensionBlock, not into ParamExtOffsetEntry.
                    if (moduleInformation.HasParameterExtOffsetEntries)
                    {
                        Binary.AppendTwoBytes(moduleInformation.ParamExtOffsetEntry);
                    } 
                    else 
                    {
                        Binary.AppendTwoBytes(0x0000);
                    }
                    Binary.AppendTwoBytes(moduleInformation.IoType02);
                    Binary.AppendZeroBytes(4); //Reserved
                                                            
                    // The length is inserted after the entry is built and counts the entry body
                    // plus the two length bytes. For example, a 42 byte body is given a length of
                    // 44 and then grows to 44 bytes.
                    Binary.InsertTwoBytes(startPosInfo, Binary.Length - startPosInfo + 2); //Long of Info
                }

                // Padding is computed from the length before the block length is inserted at the
                // front, so the two inserted bytes are not part of the length it measures.
                ushort fillBytes = VPS7SystemDataSubBlock.CalcFillBytes(Binary.Length, 8, true);
                Binary.AppendZeroBytes(fillBytes);

                // CalcFillBytes is called a second time on the already padded length, and any
                // further fill it returns is appended.
                fillBytes = VPS7SystemDataSubBlock.CalcFillBytes(Binary.Length, 8, true);
                Binary.AppendZeroBytes(fillBytes);                
            }

            // Unlike the per-entry length, no 2 is added here, so the value is the length measured
            // before these two bytes are inserted.
            Binary.InsertTwoBytes(0, Binary.Length);

            return Bytes;
        }

        /// <summary>
        /// Extract the byte steam.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="pos">The position.</param>
        /// <returns>Position of next element or -1</returns>
        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            // The position of the next element comes from the base class, not from how far the
            // loop below reads.
            int nextPos = base.ExtractBinaryStream(stream, pos);

            // The offsets below count from pos itself, and only bytes up to and including the
            // count field are skipped or read one at a time.
            int bPos = pos;
            bPos += 2; //Reserved 0000
            BlockVersionMajor = stream[bPos++]; //Block version high
            BlockVersionMinor = stream[bPos++]; //Block version low
            bPos += 2; // Reserved 0000 * 2

            // A new list replaces any earlier one, so extracting twice does not accumulate
            // entries.
            ModuleInformations = new List<IVPSdb2003ModuleInformation>();
            CountOfModuleInformations = ByteHelper.Instance.MakeUShortRev(stream[bPos++], stream[bPos++]);

            for (int i = 0; i < CountOfModuleInformations; i++)
            {
                VPSdb2003ModuleInformation moduleInformation = new VPSdb2003ModuleInformation();
                // The entry is added before the bounds check, so a break leaves one entry with
                // default values at the end of the list.
                ModuleInformations.Add(moduleInformation);

                int infoPos = bPos;

                // This stops only when bPos is already past the end of the stream; the reads below
                // use fixed offsets up to bPos + 39.
                if (stream.Length < bPos)
                {
                    break;
                }

                moduleInformation.InfoLength = ByteHelper.Instance.MakeUShortRev(stream[bPos], stream[bPos + 1]);
                // The top bit is cleared, so a stored 0x8100 becomes an IoAddress of 0x0100 (256).
                moduleInformation.IoAddress = (ushort)(ByteHelper.Instance.MakeUShortRev(stream[bPos + 2], stream[bPos + 3]) & 0x7FFF);
                moduleInformation.SlotNumber = ByteHelper.Instance.MakeUShortRev(stream[bPos + 4], stream[bPos + 5]);
                moduleInformation.SubSlotNumber = ByteHelper.Instance.MakeUShortRev(stream[bPos + 6], stream[bPos + 7]);
                moduleInformation.DiagnosticAddress = ByteHelper.Instance.MakeUShortRev(stream[bPos + 8], stream[bPos + 9]);
                moduleInformation.DataLength = ByteHelper.Instance.MakeUShortRev(stream[bPos + 10], stream[bPos + 11]);
                moduleInformation.Const01 = ByteHelper.Instance.MakeUShortRev(stream[bPos + 12], stream[bPos + 13]);
                moduleInformation.FrameOffsetEnd = ByteHelper.Instance.MakeUShortRev(stream[bPos + 14], stream[bPos + 15]);
                moduleInformation.SlotIdentifier01 = ByteHelper.Instance.MakeUShortRev(stream[bPos + 16], stream[bPos + 17]);
                moduleInformation.FrameOffsetPsCs = ByteHelper.Instance.MakeUShortRev(stream[bPos + 18], stream[bPos + 19]);
                moduleInformation.SlotIdentifier02 = ByteHelper.Instance.MakeUShortRev(stream[bPos + 20], stream[bPos + 21]);
                moduleInformation.Const02 = ByteHelper.Instance.MakeUShortRev(stream[bPos + 22], stream[bPos + 23]);
                moduleInformation.AlarmOb = stream[bPos + 24];
                moduleInformation.TpaNoProfinet = stream[bPos + 25];
                moduleInformation.ParameterOffsetInParameterBlock = ByteHelper.Instance.MakeUShortRev(stream[bPos + 26], stream[bPos + 27]);
                // Entry offsets 28 to 33 (DataLength2, reserved and Const03 on the writing side)
                // are not read into any property.
                moduleInformation.IoType01 = ByteHelper.Instance.MakeUShortRev(stream[bPos + 34], stream[bPos + 35]);
                moduleInformation.ParameterOffsetInParameterExtensionBlock = ByteHelper.Instance.MakeUShortRev(stream[bPos + 36], stream[bPos + 37]);
                moduleInformation.IoType02 = ByteHelper.Instance.MakeUShortRev(stream[bPos + 38], stream[bPos + 39]);

                // Entries are walked by their own stored length, so the bytes from offset 40 up to
                // InfoLength are skipped; a 44-byte entry moves bPos on by 44.
                bPos += moduleInformation.InfoLength;

                moduleInformation.InfoStream = new byte[moduleInformation.InfoLength];
                // The raw copy includes the length field itself and is made only if the whole
                // entry lies inside the stream; otherwise InfoStream stays an all-zero array of
                // InfoLength bytes.
                if (stream.Length >= moduleInformation.InfoLength + infoPos)
                {
                    Array.Copy(stream, infoPos, moduleInformation.InfoStream, 0, moduleInformation.InfoStream.Length);
                }
            }

            return nextPos;
        }

        /// <summary>
        /// Compare to block
        /// </summary>
        /// <param name="compareBlock">The compare block.</param>
        /// <returns></returns>
        internal override bool CompareTo(VPS7SystemDataSubBlock compareBlock)
        {
            // The detailed report below is built only when the base comparison returned false and
            // the other block is of this type; the returned value never changes.
            bool ret = base.CompareTo(compareBlock);

            VP2003SdbModuleInfoBlock block = compareBlock as VP2003SdbModuleInfoBlock;
            if (!ret && block != null)
            {
                string message;
                // Owner is cast to IS7BinaryComparer with a direct cast, so an owner that doesn't
                // implement it raises InvalidCastException here.
                if (!CompareMember("CountOfModuleInformations", this, block, out message))
                    ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine(message);

                ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine(string.Format("ModuleInformations -- Count: {0}", this.ModuleInformations.Count));

                // Both blocks need a non-null ModuleInformations (set by extraction or by
                // CreateBinary with an owner device), since Count is read without a null check.
                for (int i = 0; i < this.ModuleInformations.Count; i++)
                {
                    // Entries are paired by index and the loop ends at the end of the shorter
                    // list; extra entries in either block produce no message.
                    if (block.ModuleInformations.Count < i + 1)
                    {
                        break;
                    }

                    IVPSdb2003ModuleInformation info1 = this.ModuleInformations[i];
                    IVPSdb2003ModuleInformation info2 = block.ModuleInformations[i];
                    if (info1 != null && info2 != null)
                    {
                        StringBuilder sb;
                        CompareObject(info1, info2, out sb);

                        // CompareObject reports property differences; a return of -1 from
                        // CompareByteArrays adds both raw entries as stream strings, the first, an
                        // arrow line, then the second.
                        if (GeneralFunctions.CompareByteArrays(info1.InfoStream, info2.InfoStream) == (-1))
                        {
                            sb.AppendLine("ModuleInfo stream sind unterschiedlich!");
                            sb.AppendLine(VPBaseInformationSdb.CreateStreamString(info1.InfoStream, false));
                            sb.AppendLine("-->");
                            sb.AppendLine(VPBaseInformationSdb.CreateStreamString(info2.InfoStream, false));
                        }

                        // The heading with the 1-based entry number, address and slots is written
                        // only if CompareObject or the byte check produced text.
                        if (sb.Length > 0)
                        {
                            ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine();
                            ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine(string.Format("ModuleInformation: {0} -- Adresse: {1} [Slot: {2}, SubSlot: {3}]", i + 1, info1.IoAddress, info1.SlotNumber, info1.SubSlotNumber));
                            ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.Append(sb);
                        }
                    }
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Extended string of instance (translation for debugging)
        /// </summary>
        /// <returns>Set string</returns>
        public override string ToExtendedString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetType().ToString());
            sb.AppendLine("*********************************************************************************");
            sb.AppendFormat("Länge - {0} - 0x{0:X4} Bytes", Length);
            sb.AppendLine();
            sb.AppendFormat("Startposition in SDB: {0} - 0x{0:X4}", StartPositionInSdb);
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(String.Format("Block Version: {0}.{1}", BlockVersionMajor, BlockVersionMinor));

            sb.AppendLine(String.Format("CountOfModuleInformations: {0}", CountOfModuleInformations));            
            // ModuleInformations must not be null here; entries that are not
            // VPSdb2003ModuleInformation are left out of the dump.
            foreach (IVPSdb2003ModuleInformation moduleInformation in ModuleInformations)
            {
                VPSdb2003ModuleInformation info = moduleInformation as VPSdb2003ModuleInformation;
                if (info == null)
                {
                    continue;
                }

                sb.AppendLine(String.Format("Slot: {0}, SubSlot: 0x{1:X4}, IoAdr: {2}, Lengh: {3}, AOb: 0x{4:X2}, ParamOffset: {5}, ParamExtOffset: {6}", info.SlotNumber, info.SubSlotNumber, info.IoAddress, info.DataLength, info.AlarmOb, info.ParameterOffsetInParameterBlock, info.ParameterOffsetInParameterExtensionBlock));
                // The line labelled FrameOffsetStart prints DiagnosticAddress, formatted as four
                // hex digits without a 0x prefix.
                sb.AppendLine(String.Format("--FrameOffsetStart: {0:X4}", info.DiagnosticAddress));
                sb.AppendLine(String.Format("--FrameOffsetEnd: {0:X4}", info.FrameOffsetEnd));
                sb.AppendLine(String.Format("--FrameOffsetPsCs: {0:X4}", info.FrameOffsetPsCs));
                sb.AppendLine();
            }

            // The dump ends with this heading; this method appends no binary data after it.
            sb.AppendLine("Binaries:");

            return sb.ToString();
        }
    }
}
