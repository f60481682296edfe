/*
 * Builds a binary slave EEPROM image from a slave's configuration and parses such images back, so
 * generated images can be checked against reference bin files. The nested EsiToEepromHelper holds
 * one image as a fixed 128-byte header plus typed categories. ReadFromSlave fills it from
 * EcEniSlave data, GetData serializes it, and SetData or ReadFromFile parse bytes back into the
 * same model. Its categories live in five CategoryLists whose order decides both the write order
 * and how category numbers are routed on read. CreateFromSlave is the generating path and trims
 * the image to the slave's EEPROM size. TestDir and Test run two round-trip comparisons per file
 * and leave .fromBin and .fromEsi files next to each input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// Static entry points: CreateFromSlave generates an image, and TestDir and Test check the
    /// conversion against existing bin files. All parsing and serializing goes through the nested
    /// EsiToEepromHelper.
    /// </summary>
    public class EcEsiToEeprom
    {
        /// <summary>
        /// Runs Test on every *.bin file directly in testDir, in the order Directory.GetFiles
        /// returns them, and stops at the first file that fails. Nothing is returned, so a failure
        /// shows only through the .fromBin and .fromEsi files written so far.
        /// </summary>
        public static void TestDir(EcEniDevice device, string testDir)
        {
            // Each guard bails out when AssertArgument returns true for its condition, so a null
            // device or an empty directory name runs no test at all.
            if (InternalError.AssertArgument(device != null, "TestDir: device is null!")) return;
            if (InternalError.AssertArgument(!String.IsNullOrEmpty(testDir), "TestDir: testDir is null!")) return;

            String[] binFiles = Directory.GetFiles(testDir, "*.bin");
            foreach (String binFile in binFiles)
            {
                if(!Test(device, binFile)) return;
            }
        }
        /// <summary>
        /// Runs the file round trip first and the regeneration check second; the second runs only
        /// when the first passed. Both checks leave their output files on disk.
        /// </summary>
        public static bool Test(EcEniDevice device, string testFile)
        {
            if (InternalError.AssertArgument(device != null, "EcEniEsiToEeprom.Test: device is null!")) return false;
            if (InternalError.AssertArgument(!String.IsNullOrEmpty(testFile), "EcEniEsiToEeprom.Test: testFile is null!")) return false;

            if (!Test1(testFile)) return false;
            if (!Test2(device, testFile))return false;

            return true;
        }
        /// <summary>
        /// Checks that parsing and re-serializing agree: the file is parsed, written to the
        /// .fromBin file through GetData, parsed again and compared with Equals. Equals compares
        /// categories through their serialized bytes and skips the alias, Reserved and Reserved2,
        /// so differences in those places never make this check fail.
        /// </summary>
        private static bool Test1(String binFile)
        {
            // read eepromData from ESI_Loader bin-file
            EsiToEepromHelper eepromData_File = EsiToEepromHelper.ReadFromFile(binFile);
            // write to bin-file again
            EsiToEepromHelper.WriteToFile(eepromData_File, binFile + ".fromBin");

            // read eepromData from written bin-file, because the script writes the data must be identically
            EsiToEepromHelper eepromData_FileWritten = EsiToEepromHelper.ReadFromFile(binFile + ".fromBin");

            if (!eepromData_File.Equals(eepromData_FileWritten)) return false;

            return true;
        }
        /// <summary>
        /// Checks the generator against a reference image. The vendor id, product code and revision
        /// read from the bin file select the slave that device.CreateSlave creates, ReadFromSlave
        /// builds a model from that slave's configuration, and Equals compares it with the parsed
        /// reference.
        /// </summary>
        private static bool Test2(EcEniDevice device, String binFile)
        {
            EsiToEepromHelper eepromData_File = EsiToEepromHelper.ReadFromFile(binFile);

            EcEniSlave slave = device.CreateSlave(eepromData_File.VendorId, eepromData_File.ProductCode, eepromData_File.RevisionNo, false);

            EsiToEepromHelper eepromData_FromEsi = EsiToEepromHelper.ReadFromSlave(slave);
            // The generated model is written and parsed back instead of being compared directly,
            // so both sides pass through SetData. For example, a 3-byte raw category from the
            // description is written padded to 4 bytes with a trailing 0xFF and comes back as
            // those 4 bytes, the same way the reference file was parsed.
            EsiToEepromHelper.WriteToFile(eepromData_FromEsi, binFile + ".fromEsi");
            EsiToEepromHelper eepromData_FromEsiFile = EsiToEepromHelper.ReadFromFile(binFile + ".fromEsi");

            if (!eepromData_File.Equals(eepromData_FromEsiFile)) return false;

            return true;
        }

        /// <summary>
        /// Produces the image for a slave. ReadFromSlave builds the model, falling back to one
        /// without PDO names when the full one is too long, and GetData serializes it. Anything
        /// beyond Eeprom.ByteSize is then cut off: with ByteSize 2048, a 2300-byte image returns
        /// its first 2048 bytes, so categories at or past that point are cut or lost. A shorter
        /// image is returned unchanged.
        /// </summary>
        public static byte[] CreateFromSlave(EcEniSlave slave)
        {
            // Returns null, not an empty array, when the slave check fails.
            if (InternalError.AssertArgument(slave != null, "CreateFromSlave: slave is null!")) return null;

            // ReadFromSlave sets all four arrays that GetData checks before writing, so GetData
            // has everything it needs here.
            byte[] eepromData = EsiToEepromHelper.ReadFromSlave(slave).GetData();
            if (eepromData.Length > slave.SlaveConfig.Information.Eeprom.ByteSize)
            {
                // cut the data to the size of the eeprom
                byte[] truncated = new byte[slave.SlaveConfig.Information.Eeprom.ByteSize];
                Array.Copy(eepromData, truncated, slave.SlaveConfig.Information.Eeprom.ByteSize);
                return truncated;
            }
            return eepromData;
        }


        /// <summary>
        /// In-memory model of one EEPROM image. The header properties mirror the first 128 bytes in
        /// write order, the Category properties hold the standard categories, and the CategoryList
        /// collections decide what is serialized and in which order. A new instance already holds
        /// one empty object of each standard category, so SetData and ReadFromSlave fill existing
        /// objects rather than creating them.
        /// </summary>
        private class EsiToEepromHelper
        {
            #region Data
            /// <summary>
            /// Offset 0, 8 bytes. GetData pads or cuts it to 8 bytes with zeros, and CalcCheckSum
            /// covers it.
            /// </summary>
            public byte[] ConfigArea { get; set; }
            /// <summary>
            /// Offset 8, 2 bytes. It is part of the checksummed range, but Equals never compares it
            /// and ReadFromSlave never sets it, so generated images carry 0.
            /// </summary>
            public UInt16 ConfiguredStationAlias { get; set; }
            /// <summary>
            /// Offset 10, 4 bytes. Like the alias, it is checksummed but not compared by Equals.
            /// </summary>
            public UInt32 Reserved { get; set; }
            /// <summary>
            /// Offset 14. CalcCheckSum only produces a byte, so generated images have a zero high
            /// byte; values read from a file keep both bytes and are compared in full.
            /// </summary>
            public UInt16 Checksum { get; set; }
            /// <summary>
            /// VendorId, ProductCode, RevisionNo and SerialNo sit at offsets 16, 20, 24 and 28,
            /// each 4 bytes little-endian, as BinaryWriter writes them.
            /// </summary>
            public UInt32 VendorId { get; set; }
            public UInt32 ProductCode { get; set; }
            public UInt32 RevisionNo { get; set; }
            public UInt32 SerialNo { get; set; }
            /// <summary>
            /// Offset 32, 8 bytes. ReadFromSlave always fills this with zeros.
            /// </summary>
            public byte[] HardwareDelays { get; set; }
            /// <summary>
            /// Offset 40, 8 bytes. It is padded or cut to 8 bytes on write.
            /// </summary>
            public byte[] BootstrapConfig { get; set; }

            // MBoxSyncManager Begin
            public MboxSyncManConfig MboxSyncMan { get; set; }
            // MBoxSyncManager End

            public byte[] Reserved2 { get; set; }
            /// <summary>
            /// Offset 124, directly after the mailbox words and the 66 bytes of Reserved2 at offset
            /// 58. It holds the EEPROM size in kbit minus one: GetData fills the image with 0xFF up
            /// to (Size + 1) * 1024 / 8 bytes, so Size 15 fills to 2048 bytes.
            /// </summary>
            public UInt16 Size { get; set; }
            /// <summary>
            /// Offset 126; ReadFromSlave writes 1. Categories begin at offset 128, right after this
            /// word.
            /// </summary>
            public UInt16 Version { get; set; }

            /// <summary>
            /// Each standard category object is also placed in the constructor's mustInclude list.
            /// Assigning a new object through a setter does not update that list, so GetData,
            /// SetData and Equals keep working on the object the constructor created.
            /// </summary>
            public CategoryString Strings { get; set; }
            public CategoryFmmu Fmmus { get; set; }
            public CategorySyncManager SyncManagers { get; set; }
            /// <summary>
            /// TxPdos, type 50, receives the slave's input PDOs, and RxPdos, type 51, its output
            /// PDOs, as AddPdoCategory chooses.
            /// </summary>
            public CategoryPdo TxPdos { get; set; }
            public CategoryPdo RxPdos { get; set; }
            public CategoryGeneral General { get; set; }
            public CategorySyncUnit SyncUnit { get; set; }
            public CategoryDc Dc { get; set; }


            /// <summary>
            /// Range-bound lists. On read they accept any category number inside their range and
            /// store it as raw CategoryUnknown data. CategoriesVendorSpecific also receives every
            /// category that AddVendorSpecificCategory takes from the description, whatever its
            /// number.
            /// </summary>
            public CategoryList CategoriesDeviceSpecific { get; private set; }
            public CategoryList CategoriesVendorSpecific { get; private set; }
            public CategoryList CategoriesApplicationSpecific { get; private set; }
            public CategoryList CategoriesVendorSpecific2 { get; private set; }

            /// <summary>
            /// This order is both the serialization order and the lookup order SetData uses, so the
            /// four range lists are checked before the standard categories.
            /// </summary>
            public List<CategoryList> CategoryLists { get; private set; }

            /// <summary>
            /// Flattens CategoryLists, in order, into a new list on every access. Equals relies on
            /// this order to compare two models position by position.
            /// </summary>
            public List<CategoryBase> CategoriesAsList
            {
                get
                {
                    List<CategoryBase> list = new List<CategoryBase>();
                    foreach (CategoryList cat in CategoryLists)
                    {
                        list.AddRange(cat);
                    }
                    return list;
                }
            }
            #endregion Data

            /// <summary>
            /// Creates the empty category objects first and then the lists that refer to them. The
            /// mustInclude list always holds these eight objects, so every image writes them in the
            /// order Strings, General, Fmmus, SyncManagers, TxPdos, RxPdos, SyncUnit, Dc, skipping
            /// any whose GetData returns null.
            /// </summary>
            public EsiToEepromHelper()
            {
                MboxSyncMan = new MboxSyncManConfig();

                Strings = new CategoryString();
                Fmmus = new CategoryFmmu();
                SyncManagers = new CategorySyncManager();
                TxPdos = new CategoryPdo(true);
                RxPdos = new CategoryPdo(false);
                General = new CategoryGeneral();
                SyncUnit = new CategorySyncUnit();
                Dc = new CategoryDc();

                var mustInclude = new CategoryList
                {
                    Strings, General, Fmmus, SyncManagers, TxPdos, RxPdos, SyncUnit, Dc
                };

                // The ranges are inclusive: numbers 1 to 9, 2048 to 8191, 8192 to 12287 and 12288
                // to 16382 are kept as raw data. Numbers outside these ranges that are not one of
                // the eight standard types are dropped by SetData.
                CategoriesDeviceSpecific = new CategoryListByRange(1, 9);
                CategoriesVendorSpecific = new CategoryListByRange(2048, 8191);
                CategoriesApplicationSpecific = new CategoryListByRange(8192, 12287);
                CategoriesVendorSpecific2 = new CategoryListByRange(12288, 16382);

                CategoryLists = new List<CategoryList>()
                {
                    CategoriesDeviceSpecific,
                    CategoriesVendorSpecific,
                    CategoriesApplicationSpecific, 
                    CategoriesVendorSpecific2,
                    mustInclude
                };
            }
            /// <summary>
            /// Serializes the model in three parts: the 128-byte header; then each non-null
            /// category as its type word, its length in 16-bit words and its data padded to an even
            /// length with 0xFF; then 0xFF fill up to the size declared by Size. Returns null when
            /// a required header array is missing. Data past the declared size is not cut off here.
            /// </summary>
            public byte[] GetData()
            {
                if(InternalError.AssertArgument(ConfigArea != null, "GetData: ConfigArea is null!")) return null;
                if(InternalError.AssertArgument(HardwareDelays != null, "GetData: HardwareDelays is null!")) return null;
                if(InternalError.AssertArgument(BootstrapConfig != null, "GetData: BootstrapConfig is null!")) return null;
                if(InternalError.AssertArgument(MboxSyncMan != null, "GetData: MboxSyncMan is null!")) return null;

                using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                {
                    var ldata = this;

                    // Field order and widths must match SetData exactly. The arrays are forced to
                    // 8, 8 and 66 bytes, so the header always totals 8 + 2 + 4 + 2 + 16 + 8 + 8 +
                    // 10 + 66 + 2 + 2 = 128 bytes.
                    writer.Write(Align(ldata.ConfigArea, 8));
                    writer.Write(ldata.ConfiguredStationAlias);
                    writer.Write(ldata.Reserved);
                    writer.Write(ldata.Checksum);
                    writer.Write(ldata.VendorId);
                    writer.Write(ldata.ProductCode);
                    writer.Write(ldata.RevisionNo);
                    writer.Write(ldata.SerialNo);
                    writer.Write(Align(ldata.HardwareDelays, 8));
                    writer.Write(Align(ldata.BootstrapConfig, 8));
                    // MBoxSyncManager Begin
                    writer.Write(ldata.MboxSyncMan.ReceiveOffset);
                    writer.Write(ldata.MboxSyncMan.ReceiveSize);
                    writer.Write(ldata.MboxSyncMan.SendOffset);
                    writer.Write(ldata.MboxSyncMan.SendSize);
                    writer.Write(ldata.MboxSyncMan.Protocols);
                    // MBoxSyncManager End
                    writer.Write(Align(ldata.Reserved2, 66));

                    // A null Reserved2, as in every model from ReadFromSlave, was just written as
                    // 66 zero bytes by Align.
                    writer.Write(ldata.Size);
                    writer.Write(ldata.Version);

                    // A category whose GetData returns null, such as an empty list, is left out
                    // entirely, including its type and length words.
                    foreach (CategoryList list in ldata.CategoryLists)
                    {
                        foreach (CategoryBase category in list)
                        {
                            byte[] catData = category.GetData();
                            if(catData != null)
                            {
                                // The length is counted in words and rounded up. Five data bytes
                                // give catLen 3, and Align pads the data to 6 bytes with a
                                // trailing 0xFF.
                                UInt16 catLen = (UInt16) ((catData.Length+1)/2);
                                writer.Write(category.Type);
                                writer.Write(catLen);
                                writer.Write(Align(catData, catLen*2, 255));
                            }
                        }
                    }

                    // The target length comes from the Size field as (Size + 1) kbit in bytes:
                    // Size 15 gives 16 * 1024 / 8 = 2048. Only shorter images are padded; longer
                    // ones keep their length.
                    int eepromLen = (((ldata.Size + 1) * 1024) / 8);
                    if (writer.BaseStream.Length < eepromLen)
                    {
                        // Because of this fill, the word read after the last category is 0xFFFF
                        // when the image is parsed again, and no category list accepts that
                        // number.
                        byte[] emptyData = new byte[eepromLen - writer.BaseStream.Length];
                        for (int i = 0; i < emptyData.Length; i++)
                        {
                            emptyData[i] = 0xff;
                        }
                        writer.Write(emptyData);
                    }

                    return ((MemoryStream)writer.BaseStream).ToArray();
                }
            }

            /// <summary>
            /// Parses an image into this instance, reading fields in the same order GetData writes
            /// them. Data of 128 bytes or less fails the length check. Standard categories
            /// overwrite the matching object's contents, range categories are added as raw data,
            /// and any other number is skipped. Reader exceptions on truncated data are not caught
            /// here; ReadFromFile turns them into a null result.
            /// </summary>
            public void SetData(byte[] data)
            {
                var ldata = this;
                if (InternalError.AssertArgument(data != null, "SetData: data is null!")) return;
                if (InternalError.AssertArgument(data.Length > 128, "SetData: data is too small!")) return;
                using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                {
                    ldata.ConfigArea = reader.ReadBytes(8);
                    ldata.ConfiguredStationAlias = reader.ReadUInt16();
                    ldata.Reserved = reader.ReadUInt32();
                    ldata.Checksum = reader.ReadUInt16();
                    ldata.VendorId = reader.ReadUInt32();
                    ldata.ProductCode = reader.ReadUInt32();
                    ldata.RevisionNo = reader.ReadUInt32();
                    ldata.SerialNo = reader.ReadUInt32();
                    ldata.HardwareDelays = reader.ReadBytes(8);
                    ldata.BootstrapConfig = reader.ReadBytes(8);

                    // ldata2, like ldata, is just another name for this.
                    var ldata2 = this;
                    ldata2.MboxSyncMan.ReceiveOffset = reader.ReadUInt16();
                    ldata2.MboxSyncMan.ReceiveSize = reader.ReadUInt16();
                    ldata2.MboxSyncMan.SendOffset = reader.ReadUInt16();
                    ldata2.MboxSyncMan.SendSize = reader.ReadUInt16();
                    ldata2.MboxSyncMan.Protocols = reader.ReadUInt16();

                    ldata2.Reserved2 = reader.ReadBytes(66);
                    ldata2.Size = reader.ReadUInt16();
                    ldata2.Version = reader.ReadUInt16();

                    List<CategoryList> allLists = ldata2.CategoryLists;

                    // Loops while more than four bytes remain. On the 0xFF fill, the next header
                    // reads as type 0xFFFF with length 0xFFFF. ReadBytes then returns only the
                    // remaining bytes, so the loop ends and that number is ignored.
                    while (reader.BaseStream.Position + 4 < reader.BaseStream.Length)
                    {
                        UInt16 catNo = reader.ReadUInt16();
                        UInt16 catLen = reader.ReadUInt16();
                        // ReadBytes returns fewer bytes than requested at the end of the stream. A
                        // category whose length runs past the end is therefore passed on shortened
                        // rather than throwing here.
                        byte[] catData = reader.ReadBytes(catLen*2);

                        // break keeps only the first matching list. A standard number such as 10
                        // reaches mustInclude only because it lies outside every range.
                        foreach (CategoryList list in allLists)
                        {
                            if (list.CheckType(catNo))
                            {
                                list.SetData(catNo, catData);
                                break;
                            }
                        }
                    }
                }
            }


            /// <summary>
            /// Compares two models field by field, then category by category through their
            /// serialized bytes. ConfiguredStationAlias, Reserved and Reserved2 are not compared.
            /// The null checks cover only the argument's arrays; this instance's arrays are
            /// expected to be set, as they are after ReadFromSlave or a complete SetData.
            /// </summary>
            public bool Equals(EsiToEepromHelper data)
            {
                if (InternalError.AssertArgument(data != null, "EsiToEepromHelper.Equals: data is null!")) return false;
                if (InternalError.AssertArgument(data.ConfigArea != null, "EsiToEepromHelper.Equals: data.ConfigArea is null!")) return false;
                if (InternalError.AssertArgument(data.HardwareDelays != null, "EsiToEepromHelper: data.HardwareDelays is null!")) return false;
                if (InternalError.AssertArgument(data.BootstrapConfig != null, "EsiToEepromHelper: data.BootstrapConfig is null!")) return false;
                if (InternalError.AssertArgument(data.MboxSyncMan != null, "EsiToEepromHelper.Equals: data.MboxSyncMan is null!")) return false;

                if (!ConfigArea.SequenceEqual(data.ConfigArea)) return false;
                if (Checksum != data.Checksum) return false;
                if (VendorId != data.VendorId) return false;
                if (ProductCode != data.ProductCode) return false;
                if (RevisionNo != data.RevisionNo) return false;
                if (SerialNo != data.SerialNo) return false;
                if (!HardwareDelays.SequenceEqual(data.HardwareDelays)) return false;
                if (!BootstrapConfig.SequenceEqual(data.BootstrapConfig)) return false;
                // MboxSyncMan.Equals compares all five mailbox words.
                if (!MboxSyncMan.Equals(data.MboxSyncMan)) return false;

                if (Size != data.Size) return false;
                if (Version != data.Version) return false;


                // Both lists end with the eight standard categories, so a count mismatch means the
                // range lists hold different numbers of raw categories.
                List<CategoryBase> thisCategories = CategoriesAsList;
                List<CategoryBase> dataCategories = data.CategoriesAsList;

                if (thisCategories.Count != dataCategories.Count) return false;

                // The comparison is positional, so the same raw categories in a different order
                // make the models unequal.
                for(int i=0; i<thisCategories.Count; i++)
                {
                    byte[] thisData = thisCategories[i].GetData();
                    byte[] dataData = dataCategories[i].GetData();

                    // Two categories that both serialize to null, that is both empty, count as
                    // equal; if only one side is empty, the models differ.
                    if (thisData != null || dataData != null)
                    {
                        if (thisData == null) return false;
                        if (dataData == null) return false;
                        if (!thisData.SequenceEqual(dataData)) return false;
                    }
                }

                return true;
            }

            #region Static Functions
            /// <summary>
            /// Reads and parses a bin file. An empty file, or any exception thrown while parsing,
            /// gives null. Exceptions from File.ReadAllBytes itself, such as a missing file, are
            /// outside the try and reach the caller.
            /// </summary>
            public static EsiToEepromHelper ReadFromFile(string fileName)
            {
                if (InternalError.AssertArgument(!String.IsNullOrEmpty(fileName), "ReadFromFile: fileName is null!")) return null;

                byte[] data = File.ReadAllBytes(fileName);
                if (data.Length == 0) return null;

                try
                {
                    EsiToEepromHelper eepromData = new EsiToEepromHelper();
                    eepromData.SetData(data);
                    return eepromData;
                }
                catch
                {
                    return null;
                }
            }
            /// <summary>
            /// Serializes the model and writes it, replacing any existing file. Returns false when
            /// GetData gives null or anything throws, including for a null eepromData. The callers
            /// in this class ignore the result.
            /// </summary>
            public static bool WriteToFile(EsiToEepromHelper eepromData, string fileName)
            {
                try
                {
                    byte[] data = eepromData.GetData();
                    if (data != null)
                    {
                        File.WriteAllBytes(fileName, data);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Returns an array of exactly size bytes. Input of that exact length comes back as the
            /// same array; longer input is copied and cut, and shorter input is copied and padded
            /// with defaultValue. Null or empty input gives size zero bytes whatever defaultValue
            /// is. Example: {1,2,3} with size 4 and default 255 gives {1,2,3,255}.
            /// </summary>
            private static byte[] Align(byte[] bytes, int size, byte defaultValue = 0)
            {
                if (bytes == null || bytes.Length == 0) return new byte[size];
                if (bytes.Length == size) return bytes;

                byte[] aligned = new byte[size];
                for (int i = 0; i < aligned.Length; i++)
                {
                    aligned[i] = defaultValue;
                }
                Array.Copy(bytes, aligned, Math.Min(bytes.Length, size));
                return aligned;
            }

            /// <summary>
            /// Builds a model from the slave's configuration. String indices are assigned in fill
            /// order: General's strings first, then DC op mode names, then PDO and entry names.
            /// When skipPdoNames is false and the serialized result is longer than the EEPROM, the
            /// whole model is rebuilt once with skipPdoNames true. That leaves every PDO and entry
            /// NameIdx at 0 and keeps those names out of the string table.
            /// </summary>
            public static EsiToEepromHelper ReadFromSlave(EcEniSlave slave, bool skipPdoNames = false)
            {
                if (InternalError.AssertArgument(slave != null, "ReadFromSlave: slave is null!")) return null;

                EsiToEepromHelper eepromData = new EsiToEepromHelper();
                
                // ConfigData is padded with zeros or cut to 8 bytes here, so the checksum below
                // covers exactly the bytes GetData will write.
                eepromData.ConfigArea = Align(slave.SlaveConfig.Information.Eeprom.ConfigData, 8, 0);
                eepromData.VendorId = slave.VendorId;
                eepromData.ProductCode = slave.ProductCode;
                eepromData.RevisionNo = slave.RevisionNo;
                eepromData.SerialNo = slave.SlaveConfig.Information.SerialNo;
                eepromData.HardwareDelays = new byte[8];
                // A non-null BootStrap of another length is stored unchanged; GetData only aligns
                // it to 8 bytes when writing.
                eepromData.BootstrapConfig = slave.SlaveConfig.Information.Eeprom.BootStrap ?? new byte[8];
                // This must run after ConfigArea is set. The checksum covers ConfigArea,
                // ConfiguredStationAlias and Reserved, and the last two are still 0 at this point.
                eepromData.CalcCheckSum();

                // MBoxSyncManager Begin
                EcInfoSyncManager mOut = slave.SlaveConfig.Information.SyncManagers.FirstOrDefault(sm => sm.Type == EcSyncManagerType.EMboxOut);
                // Only the first sync manager of each mailbox type is used; without one, its
                // offset and size stay 0. The mailbox-out sync manager supplies the receive words
                // and the mailbox-in one the send words, with a null DefaultSize giving 0.
                if (mOut != null)
                {
                    eepromData.MboxSyncMan.ReceiveOffset = (UInt16)mOut.StartAddress;
                    eepromData.MboxSyncMan.ReceiveSize = (UInt16)(mOut.DefaultSize ?? 0);
                }
                EcInfoSyncManager mIn = slave.SlaveConfig.Information.SyncManagers.FirstOrDefault(sm => sm.Type == EcSyncManagerType.EMboxIn);
                if (mIn != null)
                {
                    eepromData.MboxSyncMan.SendOffset = (UInt16)mIn.StartAddress;
                    eepromData.MboxSyncMan.SendSize = (UInt16)(mIn.DefaultSize ?? 0);
                }
                // Protocols is a bit set: AoE 1, EoE 2, CoE 4, FoE 8, SoE 16, VoE 32. A slave with
                // CoE and FoE sections gets 4 | 8 = 12; without a Mailbox section the value stays
                // 0.
                if (slave.SlaveConfig.Information.Mailbox != null)
                {
                    if (slave.SlaveConfig.Information.Mailbox.AoE != null) eepromData.MboxSyncMan.Protocols |= (UInt16)MboxSyncManConfig.Protocol.AoE;
                    if (slave.SlaveConfig.Information.Mailbox.EoE != null) eepromData.MboxSyncMan.Protocols |= (UInt16)MboxSyncManConfig.Protocol.EoE;
                    if (slave.SlaveConfig.Information.Mailbox.CoE != null) eepromData.MboxSyncMan.Protocols |= (UInt16)MboxSyncManConfig.Protocol.CoE;
                    if (slave.SlaveConfig.Information.Mailbox.FoE != null) eepromData.MboxSyncMan.Protocols |= (UInt16)MboxSyncManConfig.Protocol.FoE;
                    if (slave.SlaveConfig.Information.Mailbox.SoE != null) eepromData.MboxSyncMan.Protocols |= (UInt16)MboxSyncManConfig.Protocol.SoE;
                    if (slave.SlaveConfig.Information.Mailbox.VoE != null) eepromData.MboxSyncMan.Protocols |= (UInt16)MboxSyncManConfig.Protocol.VoE;
                }
                // MBoxSyncManager End
                
                eepromData.Size = (UInt16) (slave.SlaveConfig.Information.Eeprom.ByteSize*8/1024 - 1);
                // The Size value just computed is the EEPROM size in kbit minus one. ByteSize 2048
                // gives 2048 * 8 / 1024 - 1 = 15, which GetData turns back into a 2048-byte fill
                // target.
                eepromData.Version = 1;

                //Vendor-specific categories
                eepromData.AddVendorSpecificCategory(slave);

                //General
                eepromData.AddGeneralCategory(slave);

                //DC
                eepromData.AddDcCategory(slave);

                //Fmmu
                foreach (EcInfoFmmu fmmu in slave.SlaveConfig.Information.Fmmus)
                {
                    // FMMUs of any other type are left out, so the category can list fewer FMMUs
                    // than the description does.
                    if (fmmu.Type == EcFmmuType.EOutputs) eepromData.Fmmus.Fmmus.Add(CategoryFmmu.EFmmu.EOutputs);
                    else if (fmmu.Type == EcFmmuType.EInputs) eepromData.Fmmus.Fmmus.Add(CategoryFmmu.EFmmu.EInputs);
                    else if (fmmu.Type == EcFmmuType.EMboxstate) eepromData.Fmmus.Fmmus.Add(CategoryFmmu.EFmmu.EMboxstate);
                }

                //SyncManager
                foreach (EcInfoSyncManager smIn in slave.SlaveConfig.Information.SyncManagers)
                {
                    // Fields with no value in the description default to size 0, Enable false and
                    // Virtual false. StartAddress and DefaultSize are cut to 16 bits.
                    var manager = new CategorySyncManager.SyncManager
                    {
                        StartAddress = (UInt16)smIn.StartAddress,
                        DefaultSize = (UInt16) (smIn.DefaultSize ?? 0),
                        ControlByte = smIn.ControlByte,
                        Enable = smIn.Enable ?? false,
                        Virtual = smIn.Virtual ?? false,
                        OpOnly = smIn.OpOnly
                    };

                    // A sync manager whose type is none of these four keeps the enum default,
                    // EMboxOut.
                    if (smIn.Type == EcSyncManagerType.EMboxOut) manager.Type = CategorySyncManager.EType.EMboxOut;
                    else if (smIn.Type == EcSyncManagerType.EMboxIn) manager.Type = CategorySyncManager.EType.EMboxIn;
                    else if (smIn.Type == EcSyncManagerType.EOutputs) manager.Type = CategorySyncManager.EType.EOutputs;
                    else if (smIn.Type == EcSyncManagerType.EInputs) manager.Type = CategorySyncManager.EType.EInputs;

                    eepromData.SyncManagers.SyncManagers.Add(manager);
                }

                //SyncUnit
                foreach (EcInfoSyncUnit suIn in slave.SlaveConfig.Information.SyncUnits)
                {
                    // The default sync unit is not stored. Every other unit becomes one byte in
                    // the SyncUnit category, in description order.
                    if (suIn.IsDefaultSyncUnit) continue;

                    var su = new CategorySyncUnit.SyncUnit();
                    su.SeparateSu = suIn.SeparateSu ?? false;
                    su.SeparateFrame = suIn.SeparateFrame ?? false;

                    eepromData.SyncUnit.SyncUnits.Add(su);
                }

                //PDOs
                    //TxPDO
                eepromData.AddPdoCategory(slave, true, skipPdoNames);
                    //RxPDO
                eepromData.AddPdoCategory(slave, false, skipPdoNames);

                // Size rounds ByteSize down to whole kbit, so for ByteSize of 128 or more the 0xFF
                // fill never goes past ByteSize. For example, ByteSize 1000 gives Size 6 and a
                // fill target of 896. The length therefore exceeds ByteSize only when the header
                // and categories themselves do.
                if (!skipPdoNames)
                {
                    // make a first calculation of the eeprom length without names and recalculation if it is too much bytes 
                    var dataByteAry = eepromData.GetData();
                    // The retry passes skipPdoNames true, so it never recurses again. Its result
                    // is returned even if it is still too long, and CreateFromSlave then truncates
                    // it.
                    if (dataByteAry != null && dataByteAry.Length > slave.SlaveConfig.Information.Eeprom.ByteSize)
                    {
                        // recalculation eepromData without PDO names
                        return ReadFromSlave(slave, true);
                    }
                }

                return eepromData;
            }
            #endregion Static Functions

            /// <summary>
            /// Serializes the first 14 header bytes (ConfigArea, alias, Reserved) exactly as
            /// GetData does and stores their CRC in Checksum. Changing any of those three
            /// afterwards leaves Checksum describing the old values.
            /// </summary>
            private void CalcCheckSum()
            {
                using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                {
                    var ldata = this;
                    writer.Write(Align(ldata.ConfigArea, 8));
                    writer.Write(ldata.ConfiguredStationAlias);
                    writer.Write(ldata.Reserved);
                    Checksum = CalcCheckSum(((MemoryStream)writer.BaseStream).ToArray());
                }
            }

            /// <summary>
            /// CRC-8 with polynomial 0x07 and initial value 0xFF, most significant bit first, with
            /// no final XOR. Each byte is XORed into the register, followed by eight shifts that
            /// XOR in 0x07 whenever the bit shifted out was set; the byte cast drops that bit.
            /// Example: the single byte 0xFF turns the register into 0x00, which stays 0 through
            /// every shift, so the result is 0x00.
            /// </summary>
            private static byte CalcCheckSum(byte[] pbyData)
            {
                byte byChecksum = 0xFF;
                for (int i = 0; i < pbyData.Length; i++)
                {
                    byChecksum ^= pbyData[i];

                    for (int j = 0; j < 8; j++)
                    {
                        if ((byChecksum & (0x80)) > 0)
                        {
                            byChecksum = (byte)((byChecksum << 1) ^ 0x07);
                        }
                        else
                        {
                            byChecksum <<= 1;
                        }
                    }
                }
                return byChecksum;
            }

            /// <summary>
            /// Adds one DC op mode per description op mode, skipping the one named UserDefined, and
            /// only when the slave reports DC support. Each name goes into the string table, so
            /// strings added later get higher indices. FactorCycleTimeSync1 is never set and stays
            /// 0 in the image.
            /// </summary>
            private void AddDcCategory(EcEniSlave slave)
            {
                if (!slave.SlaveConfig.Information.DcSupported) return;

                foreach (EcInfoDcOpMode opMode in slave.SlaveConfig.Information.Dc.OpModes)
                {
                    if (opMode.Name.Equals("UserDefined")) continue; // dont write extra OpMode

                    CategoryDc.OpMode op = new CategoryDc.OpMode();
                    op.CycleTimeSync0 = opMode.CycleTimeSync0;
                    op.ShiftTimeSync0 = (UInt32)opMode.ShiftTimeSync0;
                    op.ShiftTimeSync1 = (UInt32)opMode.ShiftTimeSync1;
                    // Example: RegSyncControl 0x03 with RegLatch 0x00 gives AssignActivate 0x0300.
                    op.AssignActivate = (UInt16)((opMode.RegSyncControl << 8) | opMode.RegLatch);
                    op.FactorCycleTimeSync0 = (Int16)(opMode.FactorCycleTimeSync0 ?? 0);
                    // A repeated name reuses its existing index, so two op modes with the same
                    // name share one string.
                    op.NameIdx = Strings.Add(opMode.Name);
                    op.DescIdx = 0; //desc idx is unused

                    Dc.OpModes.Add(op);
                }
            }
            /// <summary>
            /// Copies every category the description defines for the slave's EEPROM into
            /// CategoriesVendorSpecific as raw data. It takes the first of Data, DataString,
            /// DataUint and DataUdint that is set, and skips a category with none of them. The
            /// number is cast to 16 bits and not checked against the list's range.
            /// </summary>
            private void AddVendorSpecificCategory(EcEniSlave slave)
            {
                if (slave.SlaveConfig.Information.Eeprom == null) return;

                foreach (EcInfoEeprom.Category category in slave.SlaveConfig.Information.Eeprom.Categories)
                {
                    byte[] catData;
                    if (category.Data != null)
                    {
                        catData = category.Data;
                    }
                    else if (category.DataString != null)
                    {
                        // DataString is stored as ASCII bytes with no length prefix or terminator;
                        // ASCIIEncoding turns characters outside ASCII into '?'.
                        catData = new ASCIIEncoding().GetBytes(category.DataString);
                    }
                    else if (category.DataUint != null)
                    {
                        // BitConverter.GetBytes yields as many bytes as the value's type has, in
                        // the machine's byte order.
                        catData = BitConverter.GetBytes(category.DataUint.Value);
                    }
                    else if (category.DataUdint != null)
                    {
                        catData = BitConverter.GetBytes(category.DataUdint.Value);
                    }
                    else
                    {
                        continue;
                    }

                    CategoriesVendorSpecific.Add(new CategoryUnknown((UInt16)category.CatNo, catData));
                }
            }
            /// <summary>
            /// Fills the General category. The ESI manager looks the device up by vendor id,
            /// product code and revision, then its group among the vendor's groups. If either
            /// lookup finds nothing, GroupIdx and DuplicateGroupIdx stay 0 and no TERM_DI string is
            /// added.
            /// </summary>
            private void AddGeneralCategory(EcEniSlave slave)
            {
                byte groupIdx = 0, dupGrIdx = 0;
                bool addImgTermDi = false;


                // On a new model the string table is still empty here, so a non-empty Type gets
                // index 1. With a group found, its Id and Name get 2 and 3 and the slave Name gets
                // 4. An empty string is not stored and yields 0, which moves each later index down
                // by one.
                byte ordIdx = Strings.Add((slave.SlaveConfig.Information.Type));

                var esiDev = EcEsiManager.Create(slave.Device.ConfigDevice.EniEngine).GetDevice(slave.VendorId, slave.ProductCode, slave.RevisionNo);
                if (esiDev != null)
                {
                    var esiDevGroups = EcEsiManager.Create(slave.Device.ConfigDevice.EniEngine).GetDeviceGroupsOfVendor(slave.VendorId);
                    if (esiDevGroups != null)
                    {
                        var devGroup = esiDevGroups.FirstOrDefault(g => g.Id == esiDev.GroupId);
                        if (devGroup != null)
                        {
                            groupIdx = Strings.Add(devGroup.Id);
                            dupGrIdx = Strings.Add(devGroup.Name);
                            if (devGroup.Id.Equals("DigIn")) addImgTermDi = true;
                        }
                    }
                }

                byte nameIdx = Strings.Add((slave.SlaveConfig.Information.Name));

                byte imgIdx = 0; //ei_bmpImage.NO_IMG
                // ImgIdx stays 0 unless the group Id is exactly DigIn, in which case it points at
                // the TERM_DI string.
                if (addImgTermDi) imgIdx = Strings.Add("TERM_DI"); //ei_bmpImage.TERM_DI


                General.GroupIdx = groupIdx;
                General.ImgIdx = imgIdx;
                General.OrderIdx = ordIdx;
                General.NameIdx = nameIdx;

                // Flags
                if (slave.SlaveConfig.Information.UseLrdLwr) General.Flags.Add(CategoryGeneral.EFlags.EEnableNotLrw); // Init Command LRW (not possible if MBX) or LRD/LWR is used

                // The two identification flags exclude each other. EIdentPhyM is set when
                // IdentificationReg134 is true; otherwise EIdentAlSts is set only when
                // IdentificationAdo is not 18. With Reg134 false and Ado 18 neither flag is set,
                // and the same 18 makes PhysMemAddr 0 at the end of this method.
                if (slave.SlaveConfig.Information.IdentificationReg134)
                {
                    General.Flags.Add(CategoryGeneral.EFlags.EIdentPhyM);
                }
                else
                {
                    if (slave.SlaveConfig.Information.IdentificationAdo != 18)
                        General.Flags.Add(CategoryGeneral.EFlags.EIdentAlSts);
                }

                //Mailbox
                if (slave.SlaveConfig.Information.Mailbox != null)
                {
                    // A Mailbox section always adds EMailbox, which CategoryGeneral.GetData
                    // requires before it encodes any CoE, FoE or EoE bit.
                    General.Features.Add(CategoryGeneral.EFeature.EMailbox);

                    //Mailbox - CoE
                    if (slave.SlaveConfig.Information.Mailbox.CoE != null)
                    {
                        EcInfoMailboxCoE coe = slave.SlaveConfig.Information.Mailbox.CoE;

                        General.Features.Add(CategoryGeneral.EFeature.ECoe);
                        if (coe.SdoInfo) General.Features.Add(CategoryGeneral.EFeature.ECoeSdoInfo);
                        if (coe.PdoAssign) General.Features.Add(CategoryGeneral.EFeature.ECoePdoAssign);
                        if (coe.PdoConfig) General.Features.Add(CategoryGeneral.EFeature.ECoePdoConfig);
                        if (coe.PdoUpload) General.Features.Add(CategoryGeneral.EFeature.ECoePdoUpload);
                        if (coe.CompleteAccess) General.Features.Add(CategoryGeneral.EFeature.ECoeCompleteAccess);
                    }
                    
                    //Mailbox - FoE
                    if (slave.SlaveConfig.Information.Mailbox.FoE != null)
                    {
                        General.Features.Add(CategoryGeneral.EFeature.EFoe);
                    }

                    //Mailbox - EoE
                    if (slave.SlaveConfig.Information.Mailbox.EoE != null)
                    {
                        General.Features.Add(CategoryGeneral.EFeature.EEoe);
                    }


                    // DataLinkLayer is nullable; only an explicit true sets the flag.
                    if (slave.SlaveConfig.Information.Mailbox.DataLinkLayer != null &&
                        slave.SlaveConfig.Information.Mailbox.DataLinkLayer == true)
                    {
                        General.Flags.Add(CategoryGeneral.EFlags.EMboxDataLinkLayer);
                    }
                }



                // A null EbusCurrent gives 0, and the value is cast to a signed 16-bit number.
                General.CurrentOnEBus = (Int16)(slave.SlaveConfig.Information.EbusCurrent ?? 0);

                General.DuplicateGroupIdx = dupGrIdx;

                //Ports
                var sortedPorts = new List<EcEniSlave.SlavePort.PortName>
                {
                    EcEniSlave.SlavePort.PortName.EPortA,
                    EcEniSlave.SlavePort.PortName.EPortB,
                    EcEniSlave.SlavePort.PortName.EPortC,
                    EcEniSlave.SlavePort.PortName.EPortD
                };
                // Ports are looked up in the fixed order A, B, C, D, and ports the slave lacks are
                // dropped, so the list is packed together. A slave with only ports A and C fills
                // Ports[0] and Ports[1] and leaves Ports[2] and Ports[3] EUnused.
                var usedPorts =
                    (from sortedPort in sortedPorts
                     let usedPort = slave.Ports.FirstOrDefault(p => p.Name == sortedPort)
                     select usedPort).Where(port => port != null).ToList();
                for (int i = 0; i < usedPorts.Count; i++)
                {
                    var usedPort = usedPorts[i];
                    // A port of any other type leaves its slot EUnused.
                    if (usedPort.Type == EcEniSlave.SlavePort.PortType.EEthernet)
                    {
                        General.Ports[i] = CategoryGeneral.EPort.EEthernet;
                    }
                    if (usedPort.Type == EcEniSlave.SlavePort.PortType.EEbus)
                    {
                        General.Ports[i] = CategoryGeneral.EPort.EEbus;
                    }
                    if (usedPort.Type == EcEniSlave.SlavePort.PortType.EHotConnect)
                    {
                        General.Ports[i] = CategoryGeneral.EPort.EHotConnect;
                    }
                }

                //PhyMemAddr
                General.PhysMemAddr = (slave.SlaveConfig.Information.IdentificationAdo != 18) ? slave.SlaveConfig.Information.IdentificationAdo : (UInt16)0;
            }
            /// <summary>
            /// Converts the slave's input PDOs (forInput true) into TxPdos, or its output PDOs into
            /// RxPdos, in description order. Each PDO and entry name goes into the string table
            /// unless skipNames is set, in which case NameIdx is 0. A null Sm becomes 0xFF and a
            /// null Subindex 0; Index and BitLen are cut to 16 and 8 bits.
            /// </summary>
            private void AddPdoCategory(EcEniSlave slave, bool forInput, bool skipNames)
            {
                List<EcInfoPdo> pdos = forInput ? slave.SlaveConfig.Information.InputPdos : slave.SlaveConfig.Information.OutputPdos;

                foreach (EcInfoPdo pdo in pdos)
                {
                    CategoryPdo.Pdo pdoEep = new CategoryPdo.Pdo
                    {
                        Index = (UInt16)pdo.Index,
                        Sm = (byte)(pdo.Sm ?? 0xff),
                        NameIdx = skipNames ? (byte)0 : Strings.Add(pdo.Name)
                    };


                    // Mandatory and Virtual are nullable and count only when explicitly true; the
                    // other flags are plain booleans.
                    if (pdo.Mandatory != null) if(pdo.Mandatory == true) pdoEep.Flags.Add(CategoryPdo.EFlags.EMandatory);
                    if (pdo.Fixed) pdoEep.Flags.Add(CategoryPdo.EFlags.EFixed);
                    if (pdo.Virtual != null) if (pdo.Virtual == true) pdoEep.Flags.Add(CategoryPdo.EFlags.EVirtual);
                    if (pdo.DependOnSlot) pdoEep.Flags.Add(CategoryPdo.EFlags.EDependOnSlot);
                    if (pdo.DependOnSlotGroup) pdoEep.Flags.Add(CategoryPdo.EFlags.EDependOnSlotGroup);
                    if (pdo.OverwrittenByModule) pdoEep.Flags.Add(CategoryPdo.EFlags.EOverwrittenByModule);

                    foreach (EcInfoPdoEntry pdoEntry in pdo.PdoEntries)
                    {
                        // The data type code is the Index of the CoeGenOdIndexOfDataTypes entry
                        // whose Name exactly equals the Datatype string (case-sensitive), cast to
                        // a byte. No match or an empty Datatype leaves 0. The list is fetched
                        // again for every entry.
                        byte dType = 0; // DT_UNKNOWN
                        if (!String.IsNullOrEmpty(pdoEntry.Datatype))
                        {
                            var odIndexList = EcEniSlaveCoe.OdIndex.CoeGenOdIndexOfDataTypes();
                            if (odIndexList.Count > 0)
                            {
                                foreach (var entry in odIndexList)
                                {
                                    if (entry.Name.Equals(pdoEntry.Datatype))
                                    {
                                        dType = (byte)entry.Index;
                                        break;
                                    }
                                }
                            }
                        }

                        var easyEntry = new CategoryPdo.PdoEntry
                        {
                            Index = (UInt16)pdoEntry.Index,
                            Subindex = (byte)(pdoEntry.Subindex ?? 0),
                            NameIdx = skipNames ? (byte)0 : Strings.Add(pdoEntry.Name),
                            DataType = dType,
                            BitLen = (byte)pdoEntry.BitLen
                        };

                        pdoEep.PdoEntries.Add(easyEntry);
                    }

                    if (forInput) TxPdos.Pdos.Add(pdoEep);
                    else RxPdos.Pdos.Add(pdoEep);
                }
            }







            #region Helper Classes
            /// <summary>
            /// Common shape of a category. Type is its number in the image. GetData returns the
            /// payload without the type and length words, or null to leave the category out.
            /// SetData replaces the contents from a payload.
            /// </summary>
            public abstract class CategoryBase
            {
                public abstract UInt16 Type { get; }
                public abstract void SetData(byte[] data);
                public abstract byte[] GetData();
            }
            /// <summary>
            /// Accepts a number only if it already holds a category with that number, and passes
            /// the payload to the first such category; this is how the standard categories in
            /// mustInclude receive their data.
            /// </summary>
            public class CategoryList : List<CategoryBase>
            {
                public virtual bool CheckType(UInt16 type)
                {
                    return this.Any(category => category.Type == type);
                }
                public virtual void SetData(UInt16 type, byte[] data)
                {
                    var category = this.FirstOrDefault(c => c.Type == type);
                    if(category == null) return;
                    category.SetData(data);
                }
            }
            /// <summary>
            /// Accepts any number inside its inclusive range, whether or not a category with it
            /// exists, and stores each new number as a CategoryUnknown. A later category with a
            /// number already present is ignored, so only the first occurrence in an image is kept.
            /// </summary>
            public class CategoryListByRange : CategoryList
            {
                private readonly UInt32 _rangeBegin, _rangeEnd;

                public CategoryListByRange(UInt32 begin, UInt32 end)
                {
                    _rangeBegin = begin;
                    _rangeEnd = end;
                }
                public override bool CheckType(ushort type)
                {
                    return type >= _rangeBegin && type <= _rangeEnd;
                }

                public override void SetData(ushort type, byte[] data)
                {
                    var category = this.FirstOrDefault(c => c.Type == type);
                    if (category != null) return;

                    Add(new CategoryUnknown(type, data));
                }
            }

            /// <summary>
            /// Holds a category's payload exactly as given. GetData returns null for null or empty
            /// data, so such a category is not written.
            /// </summary>
            public class CategoryUnknown : CategoryBase
            {
                private readonly UInt16 _type;
                private byte[] Data { get; set; }

                public override UInt16 Type { get { return _type; } }

                public CategoryUnknown(UInt16 type, byte[] data)
                {
                    _type = type;
                    Data = data;
                }

                /// <summary>
                /// The bytes are copied through a MemoryStream, so the returned array is a new one
                /// rather than the stored array.
                /// </summary>
                public override byte[] GetData()
                {
                    if (Data == null || Data.Length == 0) return null;

                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        writer.Write(Data);

                        if (writer.BaseStream.Length == 0) return null;
                        return ((MemoryStream)writer.BaseStream).ToArray();
                    }
                }
                public override void SetData(byte[] data)
                {
                    Data = data;
                }
            }
            /// <summary>
            /// Type 10, the string table. Other categories refer to strings by 1-based index, with
            /// 0 meaning none. GetData writes a count byte, then each string as a length byte
            /// followed by its Windows-1252 bytes; the strings "A" and "BC" give 02 01 41 02 42 43.
            /// </summary>
            public class CategoryString : CategoryBase
            {
                private List<string> Strings { get; set; }
                public override UInt16 Type { get { return 10; } }

                public CategoryString()
                {
                    Strings = new List<string>();
                }

                public override byte[] GetData()
                {
                    if (Strings.Count == 0) return null;

                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        // The count and every length are single bytes, so the format is sized for
                        // at most 255 strings of at most 255 encoded bytes each.
                        writer.Write((byte)Strings.Count);
                        Encoding encoding = Encoding.GetEncoding("Windows-1252");
                        foreach (string item in Strings)
                        {
                            byte[] encString = encoding.GetBytes(item);
                            writer.Write((byte)encString.Length);
                            writer.Write(encString);
                        }

                        if (writer.BaseStream.Length == 0) return null;
                        return ((MemoryStream)writer.BaseStream).ToArray();
                    }
                }
                /// <summary>
                /// Replaces the table from a payload. Exactly count strings are read, so a trailing
                /// 0xFF pad byte after the last string is never looked at.
                /// </summary>
                public override void SetData(byte[] data)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                    {
                        Strings.Clear();
                        byte count = reader.ReadByte();
                        
                        Encoding encoding = Encoding.GetEncoding("Windows-1252");

                        for (int i = 0; i < count; i++)
                        {
                            byte len = reader.ReadByte();
                            byte[] encString = reader.ReadBytes(len);
                            Strings.Add(encoding.GetString(encString));
                        }
                    }
                }

                /// <summary>
                /// Returns the 1-based index of s, appending it when not yet present, using an
                /// exact, case-sensitive comparison. Null or empty returns 0 and adds nothing.
                /// Example: on an empty table Add("X") returns 1, a second Add("X") returns 1
                /// again, and Add("Y") then returns 2.
                /// </summary>
                public byte Add(String s)
                {
                    if (String.IsNullOrEmpty(s)) return 0;
                    for (int i = 0; i < Strings.Count; i++)
                    {
                        if (Strings[i].Equals(s)) return (byte)(i + 1);
                    }
                    Strings.Add(s);
                    return (byte)Strings.Count;
                }

                public int Count()
                {
                    return Strings.Count;
                }

            }
            /// <summary>
            /// Type 40, one byte per FMMU: 1 outputs, 2 inputs, 3 mailbox state. An odd number of
            /// FMMUs gets a 0xFF pad byte in the image, which SetData skips like any other unknown
            /// byte.
            /// </summary>
            public class CategoryFmmu : CategoryBase
            {
                public enum EFmmu {EOutputs, EInputs, EMboxstate}
                
                public List<EFmmu> Fmmus { get; private set; }

                public override UInt16 Type { get { return 40; } }
                public CategoryFmmu()
                {
                    Fmmus = new List<EFmmu>();
                }
                public override byte[] GetData()
                {
                    if (Fmmus.Count == 0) return null;

                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        foreach (EFmmu fmmu in Fmmus)
                        {
                            byte type = 0;
                            // Only one test matches per value, so the |= acts as a plain
                            // assignment of 1, 2 or 3.
                            if (fmmu == EFmmu.EOutputs) type |= 1;
                            if (fmmu == EFmmu.EInputs) type |= 2;
                            if (fmmu == EFmmu.EMboxstate) type |= 3;
                            writer.Write(type);
                        }

                        if (writer.BaseStream.Length == 0) return null;
                        return ((MemoryStream)writer.BaseStream).ToArray();
                    }
                }
                public override void SetData(byte[] data)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                    {
                        Fmmus.Clear();
                        while (reader.BaseStream.Position < reader.BaseStream.Length)
                        {
                            byte type = reader.ReadByte();
                            if (type == 1) Fmmus.Add(EFmmu.EOutputs);
                            if (type == 2) Fmmus.Add(EFmmu.EInputs);
                            if (type == 3) Fmmus.Add(EFmmu.EMboxstate);
                        }
                    }
                }
            }
            /// <summary>
            /// Type 41, eight bytes per sync manager: start address (2), default size (2), control
            /// byte, a zero byte, a flags byte and a type byte. The type byte is 1 mailbox out, 2
            /// mailbox in, 3 outputs or 4 inputs.
            /// </summary>
            public class CategorySyncManager : CategoryBase
            {
                public enum EType {EMboxOut, EMboxIn, EOutputs, EInputs}
              
                public List<SyncManager> SyncManagers { get; private set; }

                public override UInt16 Type { get { return 41; } }
                public CategorySyncManager()
                {
                    SyncManagers = new List<SyncManager>();
                }
                public override byte[] GetData()
                {
                    if (SyncManagers.Count == 0) return null;

                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        foreach (SyncManager sm in SyncManagers)
                        {
                            writer.Write(sm.StartAddress);
                            writer.Write(sm.DefaultSize);
                            writer.Write(sm.ControlByte);

                            writer.Write((byte)0);

                            int flags = 0;
                            // Enable, Virtual and OpOnly go to positions 0, 2 and 3 of the flags
                            // byte, the same positions SetData reads back with GetBits.
                            flags = sm.Enable ? EcByteArrayReader.SetBits(flags, 0, true) : flags;
                            flags = sm.Virtual ? EcByteArrayReader.SetBits(flags, 2, true) : flags;
                            flags = sm.OpOnly ? EcByteArrayReader.SetBits(flags, 3, true) : flags;
                            writer.Write((byte)flags);

                            byte type = 0;
                            if (sm.Type == EType.EMboxOut) type |= 1;
                            if (sm.Type == EType.EMboxIn) type |= 2;
                            if (sm.Type == EType.EOutputs) type |= 3;
                            if (sm.Type == EType.EInputs) type |= 4;
                            writer.Write(type);
                        }

                        if (writer.BaseStream.Length == 0) return null;
                        return ((MemoryStream)writer.BaseStream).ToArray();
                    }
                }
                public override void SetData(byte[] data)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                    {
                        SyncManagers.Clear();
                        // A new record starts while more than six bytes remain. Records are eight
                        // bytes, so a payload that is a multiple of eight is read completely.
                        while (reader.BaseStream.Position + 6 < reader.BaseStream.Length)
                        {
                            var sm = new SyncManager();
                            
                            sm.StartAddress = reader.ReadUInt16();
                            sm.DefaultSize = reader.ReadUInt16();
                            sm.ControlByte = reader.ReadByte();

                            reader.ReadByte();

                            byte flags = reader.ReadByte();
                            sm.Enable = EcByteArrayReader.GetBits(flags, 0);
                            sm.Virtual = EcByteArrayReader.GetBits(flags, 2);
                            sm.OpOnly = EcByteArrayReader.GetBits(flags, 3);

                            byte type = reader.ReadByte();
                            // An unknown type code leaves Type at its default, EMboxOut, which
                            // GetData would then write as 1.
                            if (type == 1) sm.Type = EType.EMboxOut;
                            if (type == 2) sm.Type = EType.EMboxIn;
                            if (type == 3) sm.Type = EType.EOutputs;
                            if (type == 4) sm.Type = EType.EInputs;

                            SyncManagers.Add(sm);
                        }
                    }
                }


                public class SyncManager
                {
                    public UInt16 StartAddress { get; set; }
                    public UInt16 DefaultSize { get; set; }
                    public byte ControlByte { get; set; }
                    public bool Enable { get; set; }
                    public bool Virtual { get; set; }
                    public bool OpOnly { get; set; }
                    public EType Type { get; set; }
                }
            }
            /// <summary>
            /// Type 43, one byte per sync unit: bit 0 SeparateSu, bit 1 SeparateFrame. A unit with
            /// only SeparateFrame set is written as 0x02, and an odd unit count gets a 0xFF pad
            /// byte.
            /// </summary>
            public class CategorySyncUnit : CategoryBase
            {
                public List<SyncUnit> SyncUnits { get; private set; }

                public override UInt16 Type { get { return 43; } }
                public CategorySyncUnit()
                {
                    SyncUnits = new List<SyncUnit>();
                }
                public override byte[] GetData()
                {
                    if (SyncUnits.Count == 0) return null;

                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        foreach (SyncUnit su in SyncUnits)
                        {
                            byte data = 0;
                            if (su.SeparateSu) data |= 1<<0;
                            if (su.SeparateFrame) data |= 1<<1;
                            writer.Write(data);
                        }

                        if (writer.BaseStream.Length == 0) return null;
                        return ((MemoryStream)writer.BaseStream).ToArray();
                    }
                }
                public override void SetData(byte[] data)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                    {
                        SyncUnits.Clear();
                        while (reader.BaseStream.Position < reader.BaseStream.Length)
                        {
                            var su = new SyncUnit();

                            byte readData = reader.ReadByte();
                            // The 0xFF fill byte after an odd number of units is not a unit.
                            if (readData == 0xFF) continue;
                            if (EcByteArrayReader.GetBits(readData, 0)) su.SeparateSu = true;
                            if (EcByteArrayReader.GetBits(readData, 1)) su.SeparateFrame = true;

                            SyncUnits.Add(su);
                        }
                    }
                }

                public class SyncUnit
                {
                    public bool SeparateSu { get; set; }
                    public bool SeparateFrame { get; set; }
                }
            }
            /// <summary>
            /// Type 60, 24 bytes per op mode: three 32-bit times, the Sync1 factor, AssignActivate,
            /// the Sync0 factor, name and description indices, then four zero bytes (4 + 4 + 4 + 2
            /// + 2 + 2 + 1 + 1 + 4).
            /// </summary>
            public class CategoryDc : CategoryBase
            {
                public List<OpMode> OpModes { get; private set; }

                public override UInt16 Type { get { return 60; } }
                public CategoryDc()
                {
                    OpModes = new List<OpMode>();
                }

                public override byte[] GetData()
                {
                    if (OpModes.Count == 0) return null;

                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        foreach (OpMode opMode in OpModes)
                        {
                            writer.Write(opMode.CycleTimeSync0);
                            writer.Write(opMode.ShiftTimeSync0);
                            writer.Write(opMode.ShiftTimeSync1);
                            writer.Write(opMode.FactorCycleTimeSync1);
                            writer.Write(opMode.AssignActivate);
                            writer.Write(opMode.FactorCycleTimeSync0);
                            writer.Write(opMode.NameIdx);
                            writer.Write(opMode.DescIdx);
                            writer.Write(new byte[4]); // align
                        }

                        if (writer.BaseStream.Length == 0) return null;
                        return ((MemoryStream)writer.BaseStream).ToArray();
                    }
                }
                public override void SetData(byte[] data)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                    {
                        OpModes.Clear();
                        // Only complete 24-byte records are read; a shorter remainder is ignored.
                        while (reader.BaseStream.Position + 24 <= reader.BaseStream.Length)
                        {
                            var op = new OpMode();
                            op.CycleTimeSync0 = reader.ReadUInt32();
                            op.ShiftTimeSync0 = reader.ReadUInt32();
                            op.ShiftTimeSync1 = reader.ReadUInt32();
                            op.FactorCycleTimeSync1 = reader.ReadInt16();
                            op.AssignActivate = reader.ReadUInt16();
                            op.FactorCycleTimeSync0 = reader.ReadInt16();
                            op.NameIdx = reader.ReadByte();
                            op.DescIdx = reader.ReadByte();
                            reader.ReadUInt32(); //align
                            OpModes.Add(op);
                        }
                    }
                }

                /// <summary>
                /// NameIdx and DescIdx are indices into the Strings category; AddDcCategory always
                /// writes DescIdx 0.
                /// </summary>
                public class OpMode
                {
                    public UInt32 CycleTimeSync0 { get; set; }
                    public UInt32 ShiftTimeSync0 { get; set; }
                    public UInt32 ShiftTimeSync1 { get; set; }
                    public Int16 FactorCycleTimeSync1 { get; set; }
                    /// <summary>
                    /// upper byte: SyncControl Register (0x981)
                    /// lower byte: Latch Control Register (0x9A8)
                    /// </summary>
                    public UInt16 AssignActivate { get; set; }
                    public Int16 FactorCycleTimeSync0 { get; set; }
                    public byte NameIdx { get; set; }
                    public byte DescIdx { get; set; }
                }
            }
            /// <summary>
            /// Type 30. GetData always returns 32 bytes and never null, so every image carries a
            /// General category even when nothing was filled in.
            /// </summary>
            public class CategoryGeneral : CategoryBase
            {
                public enum EFeature
                {
                    EMailbox, ECoe, ECoeSdoInfo, ECoePdoAssign, ECoePdoConfig, ECoePdoUpload, ECoeCompleteAccess, EFoe, EEoe
                }
                public enum EFlags
                {
                    /// <summary>
                    /// These values are the bits of the flags byte and are ORed together by
                    /// GetData: EEnableNotLrw with EIdentAlSts gives 0x0A. Duplicates in Flags do
                    /// not change the result.
                    /// </summary>
                    EEnableSafeOp = 1, EEnableNotLrw = 2, EMboxDataLinkLayer = 4, EIdentAlSts = 8, EIdentPhyM = 16
                }
                /// <summary>
                /// EUnused contributes no bits in GetData; the other three map to 4-bit port codes.
                /// </summary>
                public enum EPort { EUnused, EEthernet, EEbus, EHotConnect }

                public byte GroupIdx { get; set; }
                public byte ImgIdx { get; set; }
                public byte OrderIdx { get; set; }
                public byte NameIdx { get; set; }

                public List<EFeature> Features { get; set; }
                public List<EFlags> Flags { get; set; }

                public Int16 CurrentOnEBus { get; set; }
                public byte DuplicateGroupIdx { get; set; }

                /// <summary>
                /// Four slots, one per physical port; a new instance starts with every slot
                /// EUnused.
                /// </summary>
                public EPort[] Ports { get; set; }

                public UInt16 PhysMemAddr { get; set; }

                public override UInt16 Type { get { return 30; } }

                public CategoryGeneral()
                {
                    Flags = new List<EFlags>();
                    Features = new List<EFeature>();
                    Ports = new EPort[4];
                }

                private bool IsEnabled(EFeature feature)
                {
                    return Features.Any(f => f == feature);
                }

                /// <summary>
                /// Layout: group, image, order and name indices (bytes 0-3), a fixed 12 at byte 4,
                /// CoE, FoE and EoE detail bytes (5-7), three zero bytes, flags (11), e-bus current
                /// (12-13), duplicate group index (14), a pad byte, ports word (16-17), PhysMemAddr
                /// (18-19) and twelve zero bytes, 32 bytes in all.
                /// </summary>
                public override byte[] GetData()
                {

                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        writer.Write(GroupIdx);
                        writer.Write(ImgIdx);
                        writer.Write(OrderIdx);
                        writer.Write(NameIdx);

                        writer.Write((byte)12); // ei_usGeneralReserved1
                        
                        // Supported Mailbox - CoE/FoE/EoE begin
                        int coeDetails = 0;
                        int foe = 0;
                        int eoe = 0;
                        // Without EMailbox, no CoE, FoE or EoE bits are written even if those
                        // features are listed. In turn, SetData adds EMailbox whenever any of the
                        // three bytes is non-zero.
                        if (IsEnabled(EFeature.EMailbox))
                        {
                            if (IsEnabled(EFeature.ECoe))
                            {
                                coeDetails = EcByteArrayReader.SetBits(coeDetails, 0, true); //coeDetails bit 1 = supports CoE
                                if (IsEnabled(EFeature.ECoeSdoInfo))
                                    coeDetails = EcByteArrayReader.SetBits(coeDetails, 1, true); //coeDetails bit 2 = supports sdo info
                                if (IsEnabled(EFeature.ECoePdoAssign))
                                    coeDetails = EcByteArrayReader.SetBits(coeDetails, 2, true); //coeDetails bit 3 = supports PDO assign
                                if (IsEnabled(EFeature.ECoePdoConfig))
                                    coeDetails = EcByteArrayReader.SetBits(coeDetails, 3, true); //coeDetails bit 4 = supports PDO config
                                if (IsEnabled(EFeature.ECoePdoUpload))
                                    coeDetails = EcByteArrayReader.SetBits(coeDetails, 4, true); //coeDetails bit 5 = supports PDO upload
                                if (IsEnabled(EFeature.ECoeCompleteAccess))
                                    coeDetails = EcByteArrayReader.SetBits(coeDetails, 5, true); //coeDetails bit 6 = supports complete access
                            }
                            if (IsEnabled(EFeature.EFoe))
                            {
                                foe = EcByteArrayReader.SetBits(foe, 0, true);
                            }
                            if (IsEnabled(EFeature.EEoe))
                            {
                                eoe = EcByteArrayReader.SetBits(eoe, 0, true);
                            }
                        }

                        writer.Write((byte) coeDetails); 
                        writer.Write((byte) foe);
                        writer.Write((byte) eoe);
                        // Supported Mailbox - CoE/FoE/EoE End

                        writer.Write((byte)0);
                        writer.Write((byte)0);
                        writer.Write((byte)0);

                        // Flags Begin
                        byte flags = Flags.Aggregate((byte) 0, (current, flag) => (byte) (current | (byte) flag));
                        writer.Write(flags);
                        // Flags End

                        writer.Write(CurrentOnEBus);
                        writer.Write(DuplicateGroupIdx);

                        writer.Write(new byte[1]); //align


                        // Ports Begin
                        var portBits = new List<bool>();
                        // Each port appends four bits, in Ports order. An EUnused slot appends
                        // nothing, so any later port moves down one nibble. SetData decodes nibble
                        // values 1, 3 and 4 back to Ethernet, E-bus and hot connect.
                        foreach (EPort port in Ports)
                        {
                            if (port == EPort.EEthernet)
                            {
                                portBits.Add(true);
                                portBits.Add(false);
                                portBits.Add(false);
                                portBits.Add(false);
                            }
                            if (port == EPort.EEbus)
                            {
                                portBits.Add(true);
                                portBits.Add(true);
                                portBits.Add(false);
                                portBits.Add(false);
                            }
                            if (port == EPort.EHotConnect)
                            {
                                portBits.Add(false);
                                portBits.Add(false);
                                portBits.Add(true);
                                portBits.Add(false);
                            }
                        }
                        var physicalPorts = EcByteArrayReader.WriteBits(portBits.ToArray());
                        // The cast keeps the low 16 bits of WriteBits' result, room for four
                        // nibbles.
                        writer.Write((UInt16)physicalPorts);
                        // Ports End

                        writer.Write(PhysMemAddr);

                        writer.Write(new byte[12]);

                        if (writer.BaseStream.Length == 0) return null;
                        return ((MemoryStream)writer.BaseStream).ToArray();
                    }
                }
                /// <summary>
                /// Reads one 32-byte record. The loop needs more than 30 bytes, so a standard
                /// 32-byte payload is read exactly once. Features is cleared but Flags is not, so
                /// flags read here are added to any already present; on a freshly built model Flags
                /// starts empty.
                /// </summary>
                public override void SetData(byte[] data)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                    {
                        Features.Clear();
                        while (reader.BaseStream.Position + 30 < reader.BaseStream.Length)
                        {
                            GroupIdx = reader.ReadByte();
                            ImgIdx = reader.ReadByte();
                            OrderIdx = reader.ReadByte();
                            NameIdx = reader.ReadByte();

                            reader.ReadByte(); // ei_usGeneralReserved1

                            byte mboxCoe = reader.ReadByte();
                            byte mboxFoe = reader.ReadByte();
                            byte mboxEoe = reader.ReadByte();
                            
                            // Any non-zero CoE byte adds ECoe, whatever bit 0 holds; the detail
                            // features come from bits 1 to 5.
                            if (mboxCoe > 0)
                            {
                                if(!IsEnabled(EFeature.EMailbox)) Features.Add(EFeature.EMailbox);
                                Features.Add(EFeature.ECoe);
                                if (EcByteArrayReader.GetBits(mboxCoe, 1)) Features.Add(EFeature.ECoeSdoInfo);
                                if (EcByteArrayReader.GetBits(mboxCoe, 2)) Features.Add(EFeature.ECoePdoAssign);
                                if (EcByteArrayReader.GetBits(mboxCoe, 3)) Features.Add(EFeature.ECoePdoConfig);
                                if (EcByteArrayReader.GetBits(mboxCoe, 4)) Features.Add(EFeature.ECoePdoUpload);
                                if (EcByteArrayReader.GetBits(mboxCoe, 5)) Features.Add(EFeature.ECoeCompleteAccess);
                            }
                            if(mboxFoe > 0)
                            {
                                if (!IsEnabled(EFeature.EMailbox)) Features.Add(EFeature.EMailbox);
                                Features.Add(EFeature.EFoe);
                            }
                            if (mboxEoe > 0)
                            {
                                if (!IsEnabled(EFeature.EMailbox)) Features.Add(EFeature.EMailbox);
                                Features.Add(EFeature.EEoe);
                            }


                            reader.ReadByte(); // reserved
                            reader.ReadByte(); // reserved
                            reader.ReadByte(); // reserved
                                                                

                            byte flags = reader.ReadByte();
                            # region Flags
                            // Bits 0 to 4 map to the flag values 1, 2, 4, 8 and 16.
                            if (flags > 0)
                            {
                                if (EcByteArrayReader.GetBits(flags, 0)) Flags.Add(EFlags.EEnableSafeOp);
                                if (EcByteArrayReader.GetBits(flags, 1)) Flags.Add(EFlags.EEnableNotLrw);
                                if (EcByteArrayReader.GetBits(flags, 2)) Flags.Add(EFlags.EMboxDataLinkLayer);
                                if (EcByteArrayReader.GetBits(flags, 3)) Flags.Add(EFlags.EIdentAlSts);
                                if (EcByteArrayReader.GetBits(flags, 4)) Flags.Add(EFlags.EIdentPhyM);
                            }
                            # endregion

                            CurrentOnEBus = reader.ReadInt16();
                            DuplicateGroupIdx = reader.ReadByte();
                            reader.ReadBytes(1); //align

                            // Each nibble is decoded on its own; codes other than 1, 3 and 4,
                            // including 0, become EUnused.
                            var readPorts = reader.ReadUInt16();
                            var physicalPorts = new uint[4];
                            physicalPorts[0] = EcByteArrayReader.ReadBits(readPorts, 0, 3);
                            physicalPorts[1] = EcByteArrayReader.ReadBits(readPorts, 4, 7);
                            physicalPorts[2] = EcByteArrayReader.ReadBits(readPorts, 8, 11);
                            physicalPorts[3] = EcByteArrayReader.ReadBits(readPorts, 12, 15);
                            for (int i = 0; i < 4; i++)
                            {
                                if (physicalPorts[i] == 1)
                                {
                                    Ports[i] = EPort.EEthernet;
                                }
                                else if (physicalPorts[i] == 3)
                                {
                                    Ports[i] = EPort.EEbus;
                                }
                                else if (physicalPorts[i] == 4)
                                {
                                    Ports[i] = EPort.EHotConnect;
                                }
                                else
                                {
                                    Ports[i] = EPort.EUnused;
                                }
                            }
                            PhysMemAddr = reader.ReadUInt16();

                            reader.ReadBytes(12); //align
                        }
                    }
                }
            }
            /// <summary>
            /// Types 50 (TxPdos, from input PDOs) and 51 (RxPdos, from output PDOs). Each PDO is an
            /// 8-byte header: index, entry count, sync manager, a zero byte, name index and a flags
            /// word. Its entries follow as 8-byte records: index, subindex, name index, data type,
            /// bit length and a zero flags word.
            /// </summary>
            public class CategoryPdo : CategoryBase
            {
                [Flags]
                public enum EFlags
                {
                    /// <summary>
                    /// These values are bits of the 16-bit flags word: EMandatory with EFixed gives
                    /// 0x0011, and EDependOnSlot alone is 0x0200.
                    /// </summary>
                    EMandatory = 1<<0x00,
                    EFixed = 1<<0x04,
                    EVirtual = 1<<0x05,
                    EDependOnSlot = 1<<0x09,
                    EDependOnSlotGroup = 1<<0x0A,
                    EOverwrittenByModule = 1<<0x0B,
                }
                
                private readonly bool _forInput;

                public List<Pdo> Pdos { get; set; }

                public override UInt16 Type { get { return (UInt16)(_forInput ? 50 : 51); } }

                public CategoryPdo(bool forInput)
                {
                    _forInput = forInput;
                    Pdos = new List<Pdo>();
                }


                public override byte[] GetData()
                {
                    if (Pdos.Count == 0) return null;

                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        foreach (var pdo in Pdos)
                        {
                            writer.Write(pdo.Index);
                            writer.Write((byte)pdo.PdoEntries.Count);
                            writer.Write(pdo.Sm);
                            writer.Write((byte)0);
                            writer.Write(pdo.NameIdx);

                            ushort flags = pdo.Flags.Aggregate((ushort)0,
                                (current, flag) => (ushort)(current | (ushort)flag));
                            writer.Write(flags);

                            foreach (PdoEntry entry in pdo.PdoEntries)
                            {
                                writer.Write(entry.Index);
                                writer.Write(entry.Subindex);
                                writer.Write(entry.NameIdx);
                                writer.Write(entry.DataType);
                                writer.Write(entry.BitLen);
                                writer.Write((UInt16) 0); //flags
                            }
                        }

                        if (writer.BaseStream.Length == 0) return null;
                        return ((MemoryStream)writer.BaseStream).ToArray();
                    }
                }
                public override void SetData(byte[] data)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                    {
                        Pdos.Clear();
                        // A new PDO starts while more than seven bytes remain, enough for a full
                        // 8-byte header.
                        while (reader.BaseStream.Position + 7 < reader.BaseStream.Length)
                        {
                            var pdo = new Pdo();
                            
                            pdo.Index = reader.ReadUInt16();
                            var nEntries = reader.ReadByte();
                            pdo.Sm = reader.ReadByte();
                            reader.ReadByte();
                            pdo.NameIdx = reader.ReadByte();
                            var flags = reader.ReadUInt16();

                            # region Flags
                            // The low byte carries bits 0, 4 and 5. The high byte carries bits 1,
                            // 2 and 3, which are bits 9, 10 and 11 of the word, matching the
                            // EFlags values.
                            if (flags > 0)
                            {
                                byte flags1 = (byte)(flags & 0xFF);
                                if (flags1 > 0)
                                {
                                    if (EcByteArrayReader.GetBits(flags1, 0)) pdo.Flags.Add(EFlags.EMandatory);
                                    if (EcByteArrayReader.GetBits(flags1, 4)) pdo.Flags.Add(EFlags.EFixed);
                                    if (EcByteArrayReader.GetBits(flags1, 5)) pdo.Flags.Add(EFlags.EVirtual);
                                }

                                byte flags2 = (byte)((flags & 0xFF00) >> 8);
                                if (flags2 > 0)
                                {
                                    if (EcByteArrayReader.GetBits(flags2, 1)) pdo.Flags.Add(EFlags.EDependOnSlot);
                                    if (EcByteArrayReader.GetBits(flags2, 2)) pdo.Flags.Add(EFlags.EDependOnSlotGroup);
                                    if (EcByteArrayReader.GetBits(flags2, 3)) pdo.Flags.Add(EFlags.EOverwrittenByModule);
                                }
                            }
                            # endregion

                            // Entry reading stops early when the data runs out, so a PDO can end
                            // up with fewer entries than its count byte says.
                            for (int i = 0; i < nEntries; i++)
                            {
                                if (reader.BaseStream.Position + 6 >= reader.BaseStream.Length) break;
                                var entry = new PdoEntry();
                                entry.Index = reader.ReadUInt16();
                                entry.Subindex = reader.ReadByte();
                                entry.NameIdx = reader.ReadByte();
                                entry.DataType = reader.ReadByte();
                                entry.BitLen = reader.ReadByte();
                                reader.ReadUInt16(); //flags
                                pdo.PdoEntries.Add(entry);
                            }

                            Pdos.Add(pdo);
                        }
                    }
                }


                public class PdoEntry
                {
                    public UInt16 Index { get; set; }
                    public byte Subindex { get; set; }
                    public byte NameIdx { get; set; }
                    public byte DataType { get; set; }
                    public byte BitLen { get; set; }
                }
                /// <summary>
                /// Flags and PdoEntries start empty. GetData writes PdoEntries.Count as the entry
                /// count, so on write the count always matches the list.
                /// </summary>
                public class Pdo
                {
                    public Pdo()
                    {
                        Flags = new List<EFlags>();
                        PdoEntries = new List<PdoEntry>();
                    }

                    public UInt16 Index { get; set; }
                    public byte NameIdx { get; set; }
                    public byte Sm { get; set; }
                    public List<EFlags> Flags { get; set; }
                    public List<PdoEntry> PdoEntries { get; private set; }
                }
            }

            //MBoxSyncManager Begin
            public class MboxSyncManConfig
            {
                /// <summary>
                /// Bit values that ReadFromSlave ORs into the plain UInt16 Protocols.
                /// </summary>
                public enum Protocol {AoE = 1<<0, EoE = 1<<1, CoE = 1<<2, FoE = 1<<3, SoE = 1<<4, VoE = 1<<5}

                public UInt16 ReceiveOffset { get; set; }
                public UInt16 ReceiveSize { get; set; }
                public UInt16 SendOffset { get; set; }
                public UInt16 SendSize { get; set; }
                public UInt16 Protocols { get; set; }

                /// <summary>
                /// Compares the five words that GetData writes for the mailbox; a null config
                /// throws.
                /// </summary>
                public bool Equals(MboxSyncManConfig config)
                {
                    if (ReceiveOffset != config.ReceiveOffset) return false;
                    if (ReceiveSize != config.ReceiveSize) return false;
                    if (SendOffset != config.SendOffset) return false;
                    if (SendSize != config.SendSize) return false;
                    if (Protocols != config.Protocols) return false;

                    return true;
                }
            }
            //MBoxSyncManager End

            #endregion Helper Classes
        }
    }
}
