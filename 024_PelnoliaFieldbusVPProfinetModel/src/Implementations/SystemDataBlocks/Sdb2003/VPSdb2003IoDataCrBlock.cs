/*
 * Builds, parses, compares and prints the IO data connection sub-block of an SDB 2003.
 * CreateBinary takes the connection settings from the owning VPS7SystemDataBlock2003's PnDevice
 * and writes a small header. It then writes each setting with its nested APIs, data object entries
 * and IOCS entries, back-filling each setting's length and finally the block's total length.
 * ExtractBinaryStream walks the same nesting from a byte stream into new VPSdb2003IoDataCrSetting
 * objects, using each setting's length field to find the next one. CompareTo and ToExtendedString
 * read the IoDataCrSettings list left by one of those methods, writing difference messages to the
 * owner's comparer or building a text dump.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// This class generated the IO data connection blocks for SDB2003.
    /// The class inherits from VPSdb2003BaseSubBlock.
    /// </summary>
    internal class VPSdb2003IoDataCrBlock : VPSdb2003BaseSubBlock
    {
        /// <summary>
        /// Assigned only in ExtractBinaryStream from the stream's count field; CreateBinary writes
        /// IoDataCrSettings.Count to the stream but leaves this property as it was, so after
        /// building, ToExtendedString can print a count that differs from the list.
        /// </summary>
        public ushort CountOfIoDataCrSettings { get; set; }

        /// <summary>
        /// Shared by all four methods: CreateBinary replaces it with the device's list object,
        /// ExtractBinaryStream replaces it with a freshly parsed list, and CompareTo and
        /// ToExtendedString dereference it without a null check, so it must be set before either of
        /// those runs.
        /// </summary>
        public List<IVPSdb2003IoDataCrSetting> IoDataCrSettings { get; set; }

        public VPSdb2003IoDataCrBlock()
        {
            // These defaults are what CreateBinary writes unless changed; ExtractBinaryStream
            // overwrites both with the bytes found in the stream.
            BlockVersionMajor = 1;
            BlockVersionMinor = 2;
        }

        /// <summary>
        /// Writes the base header, a zero pair, the version bytes and two zero bytes, then, only
        /// when the owner supplies device settings, the settings count, the settings and alignment
        /// padding; the two-byte total length goes in at offset 0 last, once the full size is
        /// known.
        /// </summary>
        public override byte[] CreateBinary()
        {
            base.CreateBinaryDefault(); //Pos.: 1 - 4
            Binary.AppendTwoBytes(0x0000); //Pos.: 7 - 8 (NoIoDataCrSetting)
            Binary.AppendByte(BlockVersionMajor); //Pos: 9
            Binary.AppendByte(BlockVersionMinor); //Pos: 10
            Binary.AppendZeroBytes(2); //Pos. 11-12
            // If the owner is not a VPS7SystemDataBlock2003, or has no device or no settings, the
            // block stays header-only: no count, no settings and no padding are written, and
            // IoDataCrSettings keeps its previous value.
            var sdb = Owner as VPS7SystemDataBlock2003;
            if (sdb != null && sdb.PnDevice != null && sdb.PnDevice.IoDataCrSettings != null)
            {
                // This assigns the device's own list reference, so later CompareTo and
                // ToExtendedString calls on this block see the device's settings.
                IoDataCrSettings = sdb.PnDevice.IoDataCrSettings;
                // The count is the size of the whole list; entries that are not
                // VPSdb2003IoDataCrSetting are counted here but produce no bytes in the loop
                // below.
                Binary.AppendTwoBytes((ushort)IoDataCrSettings.Count);
                foreach (var sub in IoDataCrSettings)
                {
                    var setting = sub as VPSdb2003IoDataCrSetting;
                    if (setting != null)
                    {
                        //Appending dummy length
                        var startPos = Binary.Length;
                        // Reserves two bytes at startPos for this setting's length; after the APIs
                        // are written, InsertTwoBytes at startPos stores Binary.Length - startPos,
                        // which spans from the first byte of this length field to the end of the
                        // setting, the same span ExtractBinaryStream uses to jump to the next
                        // setting.
                        Binary.AppendTwoBytes(0x0000);
                        Binary.AppendByte(setting.BlockVersionMajor);
                        Binary.AppendByte(setting.BlockVersionMinor);
                        Binary.AppendTwoBytes(setting.IoDataCrType);
                        Binary.AppendTwoBytes(setting.IoDataCrReference);
                        Binary.AppendTwoBytes(setting.Lt);
                        Binary.AppendZeroBytes(2);
                        Binary.AppendFourBytes((int)setting.IoDataCrProperties);
                        Binary.AppendTwoBytes(setting.DataLength);
                        Binary.AppendTwoBytes(setting.FrameId);
                        Binary.AppendTwoBytes(setting.SendClockFactor);
                        Binary.AppendTwoBytes(setting.ReductionRatio);
                        Binary.AppendTwoBytes(setting.Phase);
                        Binary.AppendTwoBytes(setting.Sequence);
                        Binary.AppendFourBytes((int)setting.FrameSendOffset);
                        Binary.AppendTwoBytes(setting.WatchdogFactor);
                        Binary.AppendTwoBytes(setting.DataHoldFactor);
                        Binary.AppendZeroBytes(2);
                        Binary.AppendTwoBytes(setting.IoDataCrTagHeader);
                        // The array is appended as it is, while ExtractBinaryStream always reads
                        // exactly six bytes here, so any other array length shifts every later
                        // field of this setting for the reader.
                        Binary.AppendBytes(setting.IoDataCrMulticastMacAddress);
                        // The reader skips the same twelve bytes before it reads the API count.
                        Binary.AppendZeroBytes(12);
                        Binary.AppendTwoBytes((ushort)setting.Apis.Count);
                        //Generate all APIs
                        foreach (var api in setting.Apis)
                        {
                            // Each API is written as a four-byte identifier, a two-byte data
                            // object count, the data object entries, two zero bytes, the IOCS
                            // count, the IOCS entries and two closing zero bytes.
                            Binary.AppendFourBytes((int)api.Api);
                            Binary.AppendTwoBytes((ushort)api.DataObjects.Count);
                            //Generate all modul definitions
                            foreach (var dataObject in api.DataObjects)
                            {
                                // Every entry takes eight bytes: slot, subslot, frame offset start
                                // and two zero bytes; the IOCS entries below use the same layout.
                                Binary.AppendTwoBytes(dataObject.SlotNumber);
                                Binary.AppendTwoBytes(dataObject.SubSlotNumber);
                                Binary.AppendTwoBytes(dataObject.FrameOffsetStart);
                                Binary.AppendZeroBytes(2);
                            }
                            // Separator pair that the reader skips between the data object list
                            // and the IOCS count.
                            Binary.AppendZeroBytes(2);
                            Binary.AppendTwoBytes((ushort)api.IoCs.Count);
                            //Generate all IOCS definitions
                            foreach (var dataObject in api.IoCs)
                            {
                                Binary.AppendTwoBytes(dataObject.SlotNumber);
                                Binary.AppendTwoBytes(dataObject.SubSlotNumber);
                                Binary.AppendTwoBytes(dataObject.FrameOffsetStart);
                                Binary.AppendZeroBytes(2);
                            }
                            Binary.AppendZeroBytes(2);
                        }

                        //Write length
                        Binary.InsertTwoBytes(startPos, Binary.Length - startPos);
                    }
                }
                //Adapt to block align..
                var alignment = VPS7SystemDataSubBlock.CalcFillBytes(Binary.Length, 16, false);
                // CalcFillBytes is given the current length and an alignment of 16, and its result
                // is appended as zero bytes; this padding is only added when settings were
                // written.
                if (alignment > 0)
                {
                    Binary.AppendZeroBytes(alignment);
                }
            }
            // Written after padding, so the stored total includes the fill bytes; for example,
            // with a 44-byte buffer for which CalcFillBytes returned 4, the value 48 is written at
            // offset 0.
            Binary.InsertTwoBytes(0, Binary.Length);
            return Bytes;
        }

        /// <summary>
        /// Parses the block at pos into the version bytes, CountOfIoDataCrSettings and a new
        /// IoDataCrSettings list; reads use a pre-incremented cursor, so currPos normally points at
        /// the last byte consumed, and multi-byte values are assembled from consecutive bytes
        /// through ByteHelper's Rev helpers.
        /// </summary>
        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            // The value returned to the caller is this base length; how far the parsing below
            // gets, or where it stops, does not change it.
            int length = base.ExtractBinaryStream(stream, pos);
            // Traced from pos: the major version is read at pos+2, the minor at pos+3, two bytes
            // are skipped, and the settings count comes from pos+6 and pos+7, leaving currPos at
            // pos+7.
            int currPos = pos + 1;
            currPos++;
            BlockVersionMajor = stream[currPos];
            currPos++;
            BlockVersionMinor = stream[currPos];
            currPos = currPos + 2;
            IoDataCrSettings = new List<IVPSdb2003IoDataCrSetting>();
            byte b;
            byte b2;
            //Get count of IO CR settings
            b = stream[++currPos];
            CountOfIoDataCrSettings = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);

            //Extract all CR Settings
            int assumingLength = 0;
            // currentStart plus assumingLength gives the byte just before the next setting's
            // length field; starting with assumingLength 0, the first length is read at pos+8 and
            // pos+9, and if it is 100 the next length is read at pos+108 and pos+109, whatever
            // position the field parsing reached.
            int currentStart = currPos;
            for (int i = 0; i < CountOfIoDataCrSettings; i++)
            {
                // Stops adding settings when fewer than two bytes remain after the current cursor.
                if (stream.Length <= currPos + 1)
                {
                    break;
                }
                var sub = new VPSdb2003IoDataCrSetting();
                IoDataCrSettings.Add(sub);
                // Repositioning from the length field, not from the parse cursor, keeps later
                // settings in step even when reserved skips or the API loop leave the cursor
                // elsewhere.
                currPos = currentStart + assumingLength;
                b = stream[++currPos];
                sub.BlockLength = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);

                assumingLength = sub.BlockLength;
                // currentStart is the byte before this length field, so BlockLength is measured
                // from the length field's first byte, matching CreateBinary's startPos.
                currentStart = currPos - 2;
                sub.BlockVersionMajor = stream[++currPos];
                sub.BlockVersionMinor = stream[++currPos];
                // A zero length leaves only the version bytes read; the next iteration computes
                // the same start, rereads the same zero length and adds another near-empty
                // setting, and this repeats until the count is used up.
                if (sub.BlockLength != 0)
                {
                    b = stream[++currPos];
                    sub.IoDataCrType = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    sub.IoDataCrReference = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    sub.Lt = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    // Skips the pair CreateBinary writes as zeros after Lt.
                    currPos = currPos + 2; //2 Byte reserved..
                    b = stream[++currPos];
                    b2 = stream[++currPos];
                    byte b3 = stream[++currPos];
                    sub.IoDataCrProperties = ByteHelper.Instance.MakeUInt32Rev(b, b2, b3, stream[++currPos]);
                    b = stream[++currPos];
                    sub.DataLength = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    sub.FrameId = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    sub.SendClockFactor = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    sub.ReductionRatio = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    sub.Phase = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    sub.Sequence = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    b2 = stream[++currPos];
                    byte b4 = stream[++currPos];
                    sub.FrameSendOffset = ByteHelper.Instance.MakeUInt32Rev(b, b2, b4, stream[++currPos]);
                    b = stream[++currPos];
                    sub.WatchdogFactor = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    b = stream[++currPos];
                    sub.DataHoldFactor = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    currPos = currPos + 2; //2 Byte reserved..
                    b = stream[++currPos];
                    sub.IoDataCrTagHeader = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    // GetBytes starts at the pre-incremented index and the cursor then jumps six
                    // more, so currPos ends one past the MAC rather than on its last byte; after
                    // the twelve reserved bytes are skipped it sits on the first byte of the API
                    // count.
                    sub.IoDataCrMulticastMacAddress = ByteHelper.GetBytes(stream, ++currPos, 6);
                    currPos = currPos + 6;
                    currPos = currPos + 12; //12 Byte reserved..
                    //Get APIs and data objects..
                    sub.Apis = new List<VPSdb2003IoDataApi>();
                    // Read without pre-increment because the MAC step left the cursor on this byte
                    // rather than before it.
                    b = stream[currPos];
                    sub.CountOfApi = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                    for (int j = 0; j < sub.CountOfApi; j++)
                    {
                        if (currPos - 2 >= stream.Length)
                        {
                            break;
                        }
                        var api = new VPSdb2003IoDataApi();
                        sub.Apis.Add(api);
                        b = stream[++currPos];
                        b2 = stream[++currPos];
                        byte b5 = stream[++currPos];
                        api.Api = ByteHelper.Instance.MakeUInt32Rev(b, b2, b5, stream[++currPos]);
                        //Read all modul definitions
                        api.DataObjects = new List<VPSdb2003IoDataObject>();
                        b = stream[++currPos];
                        api.CountOfIoDataObjects = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                        // Counts above 1000 are not read at all: DataObjects stays empty, IoCs
                        // stays null and the cursor stays right after the count; CompareTo and
                        // ToExtendedString check IoCs for null, and the next setting is still
                        // found through BlockLength.
                        if (api.CountOfIoDataObjects <= 1000)
                        {
                            for (int k = 0; k < api.CountOfIoDataObjects; k++)
                            {
                                var definition = new VPSdb2003IoDataObject();
                                api.DataObjects.Add(definition);
                                b = stream[++currPos];
                                definition.SlotNumber = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                                b = stream[++currPos];
                                definition.SubSlotNumber = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                                b = stream[++currPos];
                                definition.FrameOffsetStart = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                                currPos = currPos + 2; //2 byte reserved
                            }
                            // Skips the zero pair CreateBinary writes between the data object list
                            // and the IOCS count.
                            currPos = currPos + 2; // next 2 byte reserved
                            api.IoCs = new List<VPSdb2003IoDataObject>();
                            b = stream[++currPos];
                            api.CountOfIoDataCs = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                            // Any exception while reading IOCS entries, such as an index beyond a
                            // truncated stream, is swallowed; entries read so far stay in IoCs,
                            // including the one added just before the failing read with only some
                            // fields set, while reads outside this try are not caught.
                            try
                            {
                                for (int l = 0; l < api.CountOfIoDataCs; l++)
                                {
                                    var definition = new VPSdb2003IoDataObject();
                                    api.IoCs.Add(definition);
                                    b = stream[++currPos];
                                    definition.SlotNumber = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                                    b = stream[++currPos];
                                    definition.SubSlotNumber = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                                    b = stream[++currPos];
                                    definition.FrameOffsetStart = ByteHelper.Instance.MakeUShortRev(b, stream[++currPos]);
                                    currPos = currPos + 2; //2 byte reserved
                                }
                            }
                            catch { }
                            // Skips the zero pair CreateBinary writes after each IOCS list.
                            currPos = currPos + 2; // next 2 byte reserved
                        }
                    }
                    currPos = currPos + 2; // next 2 byte reserved
                }
            }
            return length;
        }

        /// <summary>
        /// Adds detail lines to the owner's SdbCompareInformation.CompareMessageBuilder but returns
        /// the base result unchanged, so differences found here only affect the messages; the owner
        /// is cast directly to IS7BinaryComparer, so an owner of another type makes these casts
        /// throw.
        /// </summary>
        internal override bool CompareTo(VPS7SystemDataSubBlock compareBlock)
        {
            var neQ = base.CompareTo(compareBlock);
            var comparingBlock = compareBlock as VPSdb2003IoDataCrBlock;
            // Detail is gathered only when the base comparison returned false and the other block
            // is also a VPSdb2003IoDataCrBlock.
            if (!neQ && comparingBlock != null)
            {
                string message;
                if (!CompareMember("CountOfIoDataCrSettings", this, comparingBlock, out message))
                {
                    ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine(message);
                }
                ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder
                    .AppendLine(string.Format("IoDataCrSettings -- Count: {0}", IoDataCrSettings.Count));
                // Settings are paired by index up to the shorter of the two lists; extra settings
                // on either side get no messages of their own.
                for (int i = 0; i < IoDataCrSettings.Count; i++)
                {
                    if (comparingBlock.IoDataCrSettings.Count < i + 1)
                    {
                        break;
                    }
                    var sub = IoDataCrSettings[i] as VPSdb2003IoDataCrSetting;
                    var comapringSetting = comparingBlock.IoDataCrSettings[i] as VPSdb2003IoDataCrSetting;
                    if (sub != null && comapringSetting != null)
                    {
                        // Messages for one setting are gathered here and passed to the owner only
                        // if non-empty, after a blank line and a one-based "IoDataCrSettings: n"
                        // header.
                        var stringBuilder = new StringBuilder();
                        if (!CompareMember("BlockLength", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("IoDataCrType", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("IoDataCrReference", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("IoDataCrProperties", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("DataLength", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("FrameId", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("SendClockFactor", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("ReductionRatio", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("Phase", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("Sequence", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("FrameSendOffset", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("WatchdogFactor", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("DataHoldFactor", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("IoDataCrTagHeader", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        // The multicast address arrays are compared through their
                        // CreateStreamString text rather than byte by byte.
                        if (
                            !CompareValue("CrMulticastMacAddress",
                                VPBaseInformationSdb.CreateStreamString(sub.IoDataCrMulticastMacAddress, false),
                                VPBaseInformationSdb.CreateStreamString(comapringSetting.IoDataCrMulticastMacAddress, false),
                                out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        if (!CompareMember("CountOfApi", sub, comapringSetting, out message))
                        {
                            stringBuilder.AppendLine(message);
                        }
                        // APIs, and inside them data objects and IOCS entries, are also paired by
                        // index up to the shorter list.
                        if (sub.Apis != null && comapringSetting.Apis != null)
                        {
                            for (int j = 0; j < sub.Apis.Count; j++)
                            {
                                if (comapringSetting.Apis.Count < j + 1)
                                {
                                    break;
                                }
                                var apiBuilder = new StringBuilder();
                                var api = sub.Apis[j];
                                var comparingApi = comapringSetting.Apis[j];
                                if (!CompareMember("API", api, comparingApi, out message))
                                {
                                    apiBuilder.AppendLine(message);
                                }
                                if (!CompareMember("CountOfDataObjects", api, comparingApi, out message))
                                {
                                    apiBuilder.AppendLine(message);
                                }
                                for (int k = 0; k < api.DataObjects.Count; k++)
                                {
                                    if (comparingApi.DataObjects.Count < k + 1)
                                    {
                                        break;
                                    }
                                    var dataObject = api.DataObjects[k];
                                    var comparingObj = comparingApi.DataObjects[k];
                                    StringBuilder objectBuilder;
                                    // Each nested level inserts a one-based header at the front
                                    // and then a line break ahead of it, so a difference in the
                                    // second data object of the first API yields a break, "* API:
                                    // 1", another break, "** DataObject: 2" and then the object's
                                    // messages.
                                    CompareObject(dataObject, comparingObj, out objectBuilder);
                                    if (objectBuilder.Length > 0)
                                    {
                                        objectBuilder.Insert(0,
                                            string.Format("** DataObject: {0}", k + 1) + Environment.NewLine);
                                        objectBuilder.Insert(0, Environment.NewLine);
                                        apiBuilder.Append(objectBuilder);
                                    }
                                }
                                if (!CompareMember("CountOfIoCsObjects", api, comparingApi, out message))
                                {
                                    apiBuilder.AppendLine(message);
                                }
                                // Both IOCS lists must exist, since ExtractBinaryStream leaves
                                // IoCs null when a data object count exceeds 1000.
                                if (api.IoCs != null && comparingApi.IoCs != null)
                                {
                                    for (int k = 0; k < api.IoCs.Count; k++)
                                    {
                                        if (comparingApi.IoCs.Count < k + 1)
                                        {
                                            break;
                                        }
                                        var dataObject = api.IoCs[k];
                                        var comparingObj = comparingApi.IoCs[k];
                                        StringBuilder objectBuilder;
                                        CompareObject(dataObject, comparingObj, out objectBuilder);
                                        if (objectBuilder.Length > 0)
                                        {
                                            objectBuilder.Insert(0,
                                                string.Format("** IoCs Object: {0}", k + 1) + Environment.NewLine);
                                            objectBuilder.Insert(0, Environment.NewLine);
                                            apiBuilder.Append(objectBuilder);
                                        }
                                    }
                                }

                                if (apiBuilder.Length > 0)
                                {
                                    apiBuilder.Insert(0, string.Format("* API: {0}", j + 1) + Environment.NewLine);
                                    apiBuilder.Insert(0, Environment.NewLine);
                                    stringBuilder.Append(apiBuilder);
                                }
                            }
                        }
                        if (stringBuilder.Length > 0)
                        {
                            ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine();
                            ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.AppendLine(string.Format("IoDataCrSettings: {0}", i + 1));
                            ((IS7BinaryComparer)Owner).SdbCompareInformation.CompareMessageBuilder.Append(stringBuilder);
                        }
                    }
                }
            }
            return neQ;
        }

        /// <summary>
        /// Builds a multi-line text dump: type name, length and start position in decimal and hex,
        /// version, count, then each setting's fields, multicast address and every API with its
        /// data object and IOCS entries; entries that are not VPSdb2003IoDataCrSetting are skipped.
        /// </summary>
        public override string ToExtendedString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(GetType().ToString());
            sb.AppendLine("*********************************************************************************");
            sb.AppendFormat("Länge - {0} - 0x{0:X4} Bytes", Length);
            sb.AppendLine();
            sb.AppendFormat("Startposition in SDB: {0} - 0x{0:X4}", StartPositionInSdb);
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(string.Format("Block Version: {0}.{1}", BlockVersionMajor, BlockVersionMinor));
            sb.AppendLine(string.Format("CountOfIoDataCrSettings: {0}", CountOfIoDataCrSettings));
            // IoDataCrSettings must be set first by CreateBinary, ExtractBinaryStream or a caller;
            // iterating a null list throws.
            foreach (var ioDataCrSetting in IoDataCrSettings)
            {
                var setting = ioDataCrSetting as VPSdb2003IoDataCrSetting;
                if (setting != null)
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format(
                        "IO DataSettings -- BlockLength: {0}, CrType: {1}, CrRef: {2}, CrProp: {3}, DataLength: {4}, FrameId: 0x{5:X4}, SendClockFactor: {6}",
                        setting.BlockLength, setting.IoDataCrType, setting.IoDataCrReference, setting.IoDataCrProperties,
                        setting.DataLength, setting.FrameId, setting.SendClockFactor));
                    sb.AppendLine(string.Format(
                        "ReductionRatio: {0}, Phase: {1}, Sequence: {2}, FrameSendOffset: 0x{3:X4}, WatchdogFactor: {4}, DataHoldFactor: {5}, IoDataCrTagHeader: 0x{6:X4}",
                        setting.ReductionRatio, setting.Phase, setting.Sequence, setting.FrameSendOffset,
                        setting.WatchdogFactor, setting.DataHoldFactor, setting.IoDataCrTagHeader));
                    sb.AppendLine(string.Format("CrMulticastMacAddress: {0}",
                        VPBaseInformationSdb.CreateStreamString(setting.IoDataCrMulticastMacAddress, false)));
                    sb.AppendLine();
                    sb.AppendLine(string.Format("CountOfApi: {0}", setting.CountOfApi));
                    if (setting.Apis != null)
                    {
                        foreach (var api in setting.Apis)
                        {
                            sb.AppendLine(string.Format("API: {0}", api.Api));
                            sb.AppendLine(string.Format("CountOfDataObjects: {0}", api.CountOfIoDataObjects));
                            // DataObjects is iterated without a null check because
                            // ExtractBinaryStream always creates it, while IoCs below can be null
                            // and is checked.
                            foreach (var dataObject in api.DataObjects)
                            {
                                sb.AppendLine(string.Format("SlotNumber: {0}, SubSlotNumber: 0x{1:X4}, FrameOffsetStart: {2}",
                                    dataObject.SlotNumber, dataObject.SubSlotNumber, dataObject.FrameOffsetStart));
                            }
                            sb.AppendLine(string.Format("CountOfIoCsObjects: {0}", api.CountOfIoDataCs));
                            if (api.IoCs != null)
                            {
                                foreach (var dataObject in api.IoCs)
                                {
                                    sb.AppendLine(string.Format("SlotNumber: {0}, SubSlotNumber: 0x{1:X4}, FrameOffsetStart: {2}",
                                        dataObject.SlotNumber, dataObject.SubSlotNumber, dataObject.FrameOffsetStart));
                                }
                            }
                        }
                    }
                }
            }

            return sb.ToString();
        }
    }
}
