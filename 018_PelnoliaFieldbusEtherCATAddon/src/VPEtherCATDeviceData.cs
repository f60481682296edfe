/*
 * Collects the input, output and diagnostic address assignments of a device from a project's
 * system data block files. GetDeviceData asks the project database for every block ID of type
 * 2003, turns each ID into an eight-digit file name and opens that .PG file. A file that passes
 * IsSlioEthercatPnCoupler supplies the network ID and the system family, and ReadSuperBlock and
 * ReadInformationBlock then give it a table of per-slot records. AnalyseInformationBlocks sorts
 * these records into VPEaAddresses entries and three range lists, which are finally ordered by
 * start address. The helpers share the _br reader and the _sdb2003Stream buffer and each seeks to
 * an absolute file position, so they work on one file at a time in the order shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Pelnolia.Fieldbus.VPEtherCAT.Data;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    internal class VPEtherCATDeviceData
    {
        private readonly VPConverter _conv = new VPConverter();
        private readonly VPSimaticDatabase _simDatabase = new VPSimaticDatabase();

        private FileStream _fs;
        BinaryReader _br;
        /// <summary>
        /// Records whose slot number is 23 or higher still enter EaAddressesList, but they are left
        /// out of the three range lists.
        /// </summary>
        private static int maxSlaveSlots = 23;
        private Collection<VPEaAddresses> _eaAddressesList = new Collection<VPEaAddresses>();

        /// <summary>
        /// These are absolute byte positions within a .PG file. The network information block
        /// position is also the base from which ReadSuperBlock finds the super block, 440 bytes
        /// further on.
        /// </summary>
        private const int NetworkInformationBlockOffset = 92;
        private const int ModuleIdentnumberOffset = 632;
        private const int DeviceInformationBlockOffset = 156;

        /// <summary>
        /// A new collection replaces this one on every GetDeviceData call, so entries from one call
        /// never mix with the next.
        /// </summary>
        public Collection<VPEaAddresses> EaAddressesList
        {
            get { return _eaAddressesList; }
           private set { _eaAddressesList = value; }
        }

        //*********************************************************************
        /// <summary>
        /// Gets the siemens s7 input address ranges.
        /// </summary>
        /// <value>The siemens s7 input address ranges.</value>
        //*********************************************************************
        public List<VPAddressRange> S7InputAddressRanges { get; private set; }
        //*********************************************************************
        /// <summary>
        /// Gets the siemens s7 output address ranges.
        /// </summary>
        /// <value>The siemens s7 output address ranges.</value>
        //*********************************************************************
        public List<VPAddressRange> S7OutputAddressRanges { get; private set; }
        //*********************************************************************
        /// <summary>
        /// Gets the siemens s7 diagnostic address ranges.
        /// </summary>
        /// <value>The siemens s7 diagnostic address ranges.</value>
        //*********************************************************************
        public List<VPAddressRange> S7DiagnosticAddressRanges { get; private set; }
        //*********************************************************************
        /// <summary>
        /// Gets the io system number.
        /// </summary>
        /// <value>The io system number.</value>
        //*********************************************************************
        public byte NetworkId { get; private set; }
        //*********************************************************************
        /// <summary>
        /// Gets the type of the plc system family.
        /// </summary>
        /// <value>The type of the plc system family.</value>
        //*********************************************************************
        public VPSimaticData.EVPPlcSystemFamily SystemFamily { get; private set; }
        //*********************************************************************
        /// <summary>
        /// Gets the device data.
        /// </summary>
        /// <param name="projectPath">The project path.</param>
        /// <param name="sdbFolderName">Name of the SDB folder.</param>
        /// <returns></returns>
        //*********************************************************************
        public bool GetDeviceData(string projectPath, string sdbFolderName)
        {
            try
            {
                // All four result lists are recreated before any file is read. A call that fails
                // part way keeps whatever was added up to that point.
                EaAddressesList = new Collection<VPEaAddresses>();
                S7InputAddressRanges = new List<VPAddressRange>();
                S7OutputAddressRanges = new List<VPAddressRange>();
                S7DiagnosticAddressRanges = new List<VPAddressRange>();

                var pgFiles = new List<string>();

                // The database returns the IDs of rows typed 2003 in the folder's list table. An
                // empty result means no file is read, and true is returned with empty lists.
                var sdbIDs = _simDatabase.GetSDBDatabaseIDbyType(projectPath, sdbFolderName, 2003);

                var temp = new int[1];
                foreach (var id in sdbIDs)
                {
                    temp[0] = id;
                    // Each ID becomes an eight-digit hex file name, so 5 becomes "00000005" and
                    // 300 becomes "0000012c". The one-element array is reused for every ID.
                    pgFiles.Add(_conv.DecToFoldername(temp));
                }

                foreach (var pgFile in pgFiles)
                {
                    // projectPath is concatenated directly, so it must end with a path separator:
                    // with "C:\P\" and folder "A" the file is "C:\P\sdb\A\00000005.PG". A missing
                    // file makes File.Open throw, which ends the whole call with false.
                    string filenameString = projectPath + @"sdb\" + sdbFolderName + @"\" + pgFile + ".PG";

                    // The reader and stream are closed after each file, whether or not the block
                    // matched and whether or not reading fails.
                    _fs = File.Open(filenameString, FileMode.Open, FileAccess.Read);
                    _br = new BinaryReader(_fs);

                    try
                    {
                        // Files that fail the identification check are skipped without error. The
                        // results of all matching files go into the same lists.
                        if (IsSlioEthercatPnCoupler())
                        {
                            GetNetworkId();
                            GetSystemFamily();

                            // ReadSuperBlock yields the absolute offset that ReadInformationBlock
                            // seeks to. If that read fails it returns 0, and the parse then starts
                            // at the file's first byte.
                            var informationBlockOffset = ReadSuperBlock();
                            ReadInformationBlock(informationBlockOffset);
                        }
                    }
                    finally
                    {
                        _br.Close();
                    }
                }

                // Orders the ranges by ascending start address. List.Sort is not stable, so ranges
                // with equal starts may end up in any order.
                Comparison<VPAddressRange> comparison = (firstItem, secondItem) =>
                {
                    if (firstItem.StartAddress > secondItem.StartAddress)
                    {
                        return 1;
                    }

                    if (firstItem.StartAddress < secondItem.StartAddress)
                    {
                        return -1;
                    }

                    return 0;
                };

                S7InputAddressRanges.Sort(comparison);
                S7OutputAddressRanges.Sort(comparison);
                S7DiagnosticAddressRanges.Sort(comparison);
            }
            catch (Exception)
            {
                // Any exception from the database, file access or parsing ends here. The lists
                // keep their partial content, but the call reports false.
                return false;
            }
            return true;
        }

        private bool IsSlioEthercatPnCoupler()
        {
            try
            {
                // Reads a 104-byte identification area at offset 156. Bytes 64 and 65 form one
                // 16-bit value and bytes 66 and 67 form another, both built by ByteHelper.
                _br.BaseStream.Seek(DeviceInformationBlockOffset, SeekOrigin.Begin);
                var moduleIdentificationData = _br.ReadBytes(104);
                ushort saveToBuildNumber = ByteHelper.Instance.MakeUShortRev(moduleIdentificationData[64], moduleIdentificationData[65]);
                int versionMajorMinor = ByteHelper.Instance.MakeUShortRev(moduleIdentificationData[66], moduleIdentificationData[67]);

                // Only the exact pair 555 and 5686 marks the file as one to parse.
                if ((saveToBuildNumber == 555) && (versionMajorMinor == 5686))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // In a file too short for the read, ReadBytes returns fewer bytes, the indexing
                // throws, and the file is treated as not matching.
                return false;
            }
            finally
            {
                // The position goes back to the start whether or not the check passed.
                _br.BaseStream.Seek(0, SeekOrigin.Begin);
            }
        }

        private int ReadSuperBlock()
        {
            // The super block starts 532 bytes into the file.
            const int informationBlockOffset = NetworkInformationBlockOffset + 440;

            try
            {
                _br.BaseStream.Seek(informationBlockOffset, SeekOrigin.Begin);
                // Reads everything from the offset to the end of the file. ReadBytes returns only
                // what remains, so asking for the full stream length is not an error.
                _sdb2003Stream = _br.ReadBytes((int) _br.BaseStream.Length);

                // The first two bytes give the super block length with the high byte first, so
                // 0x01, 0x2C gives 300.
                var superBlockLength = ((_sdb2003Stream[0] << 8) & 0xFF00) | _sdb2003Stream[1];

                // The result is an absolute file offset, so a length of 300 points
                // ReadInformationBlock at byte 808.
                return superBlockLength + 508;
            }
            catch (Exception)
            {
                // If fewer than two bytes remain after the offset, the method ends here with 0.
                return 0;
            }
        }

        /// <summary>
        /// Holds the bytes from the most recent read to the end of the file. ReadSuperBlock and
        /// ReadInformationBlock each overwrite it.
        /// </summary>
        private byte[] _sdb2003Stream;

        private void ReadInformationBlock(int informationBlockOffset)
        {
            _br.BaseStream.Seek(informationBlockOffset, SeekOrigin.Begin);
            _sdb2003Stream = _br.ReadBytes((int)_br.BaseStream.Length);

            // Byte 7 of the block holds the record count, from 0 to 255, and the first record
            // starts at byte 9.
            var informationBlocks = (int) _sdb2003Stream[7];
            // InformationBlock is a struct, so the array elements already exist and their fields
            // can be assigned in place.
            var deviceData = new InformationBlock[informationBlocks];

            var tempCounter = 9;

            for (var counter = 0; counter < informationBlocks; counter++)
            {
                // In each record, byte 0 is its length, bytes 1–2 the I/O address, 3–4 the slot,
                // 7–8 the diagnostic address and 9–10 the size of the address range. Each pair is
                // read high byte first through DecToHexSDB2003 and HexToDec. For example, bytes
                // 12, 0x80, 0x10, 0x00, 0x03, …, 0x00, 0x04 give I/O address 0x8010, slot 3 and
                // range 4.
                deviceData[counter].BlockLength = _sdb2003Stream[tempCounter];
                deviceData[counter].IoAddress = _conv.HexToDec(_conv.DecToHexSDB2003(_sdb2003Stream[tempCounter + 1], _sdb2003Stream[tempCounter + 2]));
                deviceData[counter].SlotNumber = (int)_conv.HexToDec(_conv.DecToHexSDB2003(_sdb2003Stream[tempCounter + 3], _sdb2003Stream[tempCounter + 4]));
                deviceData[counter].DiagnosticAddress = _conv.HexToDec(_conv.DecToHexSDB2003(_sdb2003Stream[tempCounter + 7], _sdb2003Stream[tempCounter + 8]));
                deviceData[counter].AddressesRange = _conv.HexToDec(_conv.DecToHexSDB2003(_sdb2003Stream[tempCounter + 9], _sdb2003Stream[tempCounter + 10]));

                // The next record starts this record's length past its start, so the 12-byte
                // example moves from index 9 to 21. A length of 0 would read the same record
                // again. A record that runs past the buffer throws, and GetDeviceData then returns
                // false.
                tempCounter += (int) deviceData[counter].BlockLength;
            }

            // The parsed values are already in deviceData, so the reader can be closed before the
            // analysis.
            _br.Close();
            AnalyseInformationBlocks(deviceData);

        }

        private void GetNetworkId()
        {
            _br.BaseStream.Seek(NetworkInformationBlockOffset, SeekOrigin.Begin);
            var tempBuffer = _br.ReadBytes(10);

            // The network ID is the byte at file offset 98.
            NetworkId = tempBuffer[6];
        }

        private void GetSystemFamily()
        {
            _br.BaseStream.Seek(ModuleIdentnumberOffset, SeekOrigin.Begin);
            var tempBuffer = _br.ReadBytes(4);

            // The four bytes at offset 632 form the family value, high byte first, so 0x72 0x00
            // 0xC2 0x04 gives SystemSlio. The cast does not check the value, so an unlisted number
            // is stored as it is.
            SystemFamily = (VPSimaticData.EVPPlcSystemFamily) ((tempBuffer[0] << 24) + (tempBuffer[1] << 16) + (tempBuffer[2] << 8) + (tempBuffer[3]));

        }

        private void AnalyseInformationBlocks(IEnumerable<InformationBlock> infoBlocks)
        {
            foreach (var infoBlock in infoBlocks)
            {
                var eaAddresse = new VPEaAddresses
                                {
                                    SlotNumber = infoBlock.SlotNumber
                                };

                // I/O addresses of 0x8000 or more become output or diagnostic addresses with
                // 0x8000 removed. Lower ones become input or diagnostic addresses as read. In
                // either case a range size of 0 marks a diagnostic entry.
                if ((infoBlock.IoAddress - 0x8000) >= 0)
                {
                    if (infoBlock.AddressesRange == 0)
                    {
                        eaAddresse.AddressType = VPEaAddresses.EVPVpeaAddressTypes.Diagnostic;
                        eaAddresse.DiagnosticAddress = infoBlock.IoAddress - 0x8000;

                        if (maxSlaveSlots > eaAddresse.SlotNumber)
                        {
                            // Diagnostic ranges are added with a length of 0.
                            S7DiagnosticAddressRanges.Add(new VPAddressRange(eaAddresse.DiagnosticAddress, 0));
                        }
                    }
                    else
                    {
                        eaAddresse.AddressType = VPEaAddresses.EVPVpeaAddressTypes.Output;
                        eaAddresse.OutputAddressBegin = infoBlock.IoAddress - 0x8000;
                        eaAddresse.OutputAddressSize = infoBlock.AddressesRange;
                        // The end is inclusive, so I/O address 0x8010 with range 4 gives begin 16,
                        // size 4 and end 19.
                        eaAddresse.OutputAddressEnd = eaAddresse.OutputAddressBegin + infoBlock.AddressesRange - 1;

                        if (maxSlaveSlots > eaAddresse.SlotNumber)
                        {
                            S7OutputAddressRanges.Add(new VPAddressRange(eaAddresse.OutputAddressBegin, eaAddresse.OutputAddressSize));
                        }
                    }
                }
                else
                {
                    if (infoBlock.AddressesRange == 0)
                    {
                        eaAddresse.AddressType = VPEaAddresses.EVPVpeaAddressTypes.Diagnostic;
                        eaAddresse.DiagnosticAddress = infoBlock.IoAddress;

                        if (maxSlaveSlots > eaAddresse.SlotNumber)
                        {
                            S7DiagnosticAddressRanges.Add(new VPAddressRange(eaAddresse.DiagnosticAddress, 0));
                        }
                    }
                    else
                    {
                        eaAddresse.AddressType = VPEaAddresses.EVPVpeaAddressTypes.Input;
                        // The InputAddressBegin setter moves InputAddressEnd to keep the old size.
                        // The end is then overwritten just below, so that move does not last.
                        eaAddresse.InputAddressBegin = infoBlock.IoAddress;
                        eaAddresse.InputAddressSize = infoBlock.AddressesRange;
                        eaAddresse.InputAddressEnd = eaAddresse.InputAddressBegin + infoBlock.AddressesRange - 1;

                        if (maxSlaveSlots > eaAddresse.SlotNumber)
                        {
                            S7InputAddressRanges.Add(new VPAddressRange(eaAddresse.InputAddressBegin, eaAddresse.InputAddressSize));
                        }
                    }
                }

                // Every record is kept here, whatever its slot number.
                EaAddressesList.Add(eaAddresse);
            }
        }

        /// <summary>
        /// Holds the values of one parsed record.
        /// </summary>
        private struct InformationBlock
        {
            public long BlockLength { get; set; }
            public long IoAddress { get; set; }
            public int SlotNumber { get; set; }
            public long DiagnosticAddress { get; set; }
            public long AddressesRange { get; set; }
        }
    }
}
