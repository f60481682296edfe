/*
 * Collects details of an S7 PLC from the system data blocks stored as .PG files under the
 * project's sdb folder. Load runs five loaders. Each one asks the database object for the IDs of
 * one block type, turns them into a file name, reads that file through LoadSystemDataBlock and
 * copies selected values into a property. Every loader catches its own failures, so one unreadable
 * block leaves its property at a fallback while the remaining loaders still run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    /// <summary>
    ///     The simatic plc information
    /// </summary>
    internal class VPSimaticPlcInfo
    {
        #region Constants

        /// <summary>
        /// Arguments are project path, SDB folder name and block file name; for example "P", "F"
        /// and "N" give "P\sdb\F\N.PG".
        /// </summary>
        private const string SdbFilePathFormatString = "{0}\\sdb\\{1}\\{2}.PG";

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the PLC type
        /// </summary>
        public string PlcType { get; private set; }

        /// <summary>
        ///     Gets the Plc station name
        /// </summary>
        public string StationName { get; private set; }

        /// <summary>
        ///     Gets the IP Address of the Cp
        /// </summary>
        public IPAddress IpAddressCp { get; private set; }

        /// <summary>
        ///     Gets the IP address of the profinet controller
        /// </summary>
        public IPAddress IpAddressProfinetController { get; private set; }

        /// <summary>
        ///     Gets the current input process image size
        /// </summary>
        public int InputProcessImageSize { get; private set; }

        /// <summary>
        ///     Gets the current output process image size
        /// </summary>
        public int OutputProcessImageSize { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Supplies the IDs of the SDB of a given type within the project's SDB folder.
        /// </summary>
        private readonly VPSimaticDatabase _simDatabase = new VPSimaticDatabase();
        /// <summary>
        /// Turns an ID array into the block's file name via DecToFoldername.
        /// </summary>
        private readonly VPConverter _conv = new VPConverter();

        #endregion

        #region Methods

        /// <summary>
        ///     load the PLC information
        /// </summary>
        /// <param name="projectPath">The plc project path</param>
        /// <param name="sdbFolderName">The sdb folder name</param>
        public void Load(string projectPath, string sdbFolderName)
        {
            // The loaders set disjoint properties and share no state, so their order does not
            // change the result; a property whose block is absent keeps its earlier value or
            // default.
            LoadSdb0(projectPath, sdbFolderName);
            LoadSdb1(projectPath, sdbFolderName);
            LoadSdb3100(projectPath, sdbFolderName);
            LoadSdb7(projectPath, sdbFolderName);
            LoadSdb2002(projectPath, sdbFolderName);
        }

        private void LoadSdb3100(string projectPath, string sdbFolderName)
        {
            try
            {
                var sdbIds = _simDatabase.GetSDBDatabaseIDbyType(projectPath, sdbFolderName, 3100);
                var sdbFilename = _conv.DecToFoldername(sdbIds.ToArray());

                // A null or empty name means there is no file to read, and IpAddressCp is left
                // unchanged.
                if (!string.IsNullOrEmpty(sdbFilename))
                {
                    var sdbFilePath = string.Format(SdbFilePathFormatString, projectPath, sdbFolderName, sdbFilename);
                    // The as-cast yields null when the loaded block is not a 3100 block, which
                    // also leaves IpAddressCp unchanged.
                    var sdb3100 = LoadSystemDataBlock(sdbFilePath) as IVPS7SystemDataBlock3100;

                    if (sdb3100 != null)
                    {
                        IpAddressCp = sdb3100.IpAddressCp;
                    }
                }
            }
            catch
            {
                // Any failure in lookup, reading or conversion clears the address.
                IpAddressCp = null;
            }
        }

        private void LoadSdb1(string projectPath, string sdbFolderName)
        {
            try
            {
                var sdbIds = _simDatabase.GetSDBDatabaseIDbyType(projectPath, sdbFolderName, 1);
                var sdbFilename = _conv.DecToFoldername(sdbIds.ToArray());

                if (!string.IsNullOrEmpty(sdbFilename))
                {
                    var sdbFilePath = string.Format(SdbFilePathFormatString, projectPath, sdbFolderName, sdbFilename);
                    var system1 = LoadSystemDataBlock(sdbFilePath);

                    if (system1 != null)
                    {
                        // The CPU is identified by the component entry at slot 2; without such an
                        // entry PlcType keeps its previous value.
                        var moduleInformation =
                            system1.ComponentBlock.ComponentInfos.FirstOrDefault(
                                info => info.SlotNumber == 2);

                        if (moduleInformation != null)
                        {
                            var typeCode = moduleInformation.ModuleTypeCode;
                            // Only the two listed type codes are recognised; any other code is
                            // reported as NotSupported, while null is kept for a failed read.
                            switch (typeCode)
                            {
                                case 2364794:
                                    PlcType = "315-2 PN/DP";
                                    break;

                                case 2364798:
                                    PlcType = "317-2 PN/DP";
                                    break;

                                default:
                                    PlcType = "NotSupported";
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                PlcType = null;
            }
        }

        private void LoadSdb0(string projectPath, string sdbFolderName)
        {
            try
            {
                var sdbIds = _simDatabase.GetSDBDatabaseIDbyType(projectPath, sdbFolderName, 0);
                var sdbFilename = _conv.DecToFoldername(sdbIds.ToArray());

                if (!string.IsNullOrEmpty(sdbFilename))
                {
                    var sdbFilePath = string.Format(SdbFilePathFormatString, projectPath, sdbFolderName, sdbFilename);
                    var system0 = LoadSystemDataBlock(sdbFilePath);

                    if (system0 != null)
                    {
                        var groups = system0.ParameterBlock.ParameterGroups;
                        // The station name is the string value of the second parameter (index 1)
                        // of the last parameter group; fewer groups or parameters raise an
                        // exception, which clears StationName.
                        StationName = groups[groups.Count - 1][1].Value.ValueAsString;
                    }
                }
            }
            catch (Exception)
            {
                StationName = null;
            }
        }

        private void LoadSdb7(string projectPath, string sdbFolderName)
        {
            try
            {
                var sdbIds = _simDatabase.GetSDBDatabaseIDbyType(projectPath, sdbFolderName, 7);
                var sdbFilename = _conv.DecToFoldername(sdbIds.ToArray());

                // Without a file name or block the sizes keep their earlier values, 0 on a fresh
                // instance; only an exception applies the fallback sizes below.
                if (string.IsNullOrEmpty(sdbFilename)) return;

                var sdbFilePath = string.Format(SdbFilePathFormatString, projectPath, sdbFolderName, sdbFilename);
                var system7 = LoadSystemDataBlock(sdbFilePath);

                if (system7 == null) return;

                var groups = system7.ParameterBlock.ParameterGroups;
                // Parameters 3 and 4 of the first group hold the input and output image sizes.
                InputProcessImageSize = groups[0][3].Value.ValueAsInt;
                OutputProcessImageSize = groups[0][4].Value.ValueAsInt;
            }
            catch (Exception)
            {
                // Fallback sizes used when the block cannot be read or parsed.
                InputProcessImageSize = 2048;
                OutputProcessImageSize = 256;
            }
        }

        private void LoadSdb2002(string projectPath, string sdbFolderName)
        {
            try
            {
                var sdbIds = _simDatabase.GetSDBDatabaseIDbyType(projectPath, sdbFolderName, 2002);
                var sdbFilename = _conv.DecToFoldername(sdbIds.ToArray());

                if (string.IsNullOrEmpty(sdbFilename)) return;

                var sdbFilePath = string.Format(SdbFilePathFormatString, projectPath, sdbFolderName, sdbFilename);
                var sdb2002 = LoadSystemDataBlock(sdbFilePath);

                if (sdb2002 == null) return;

                var sdbParameter = sdb2002.ParameterBlock.ParameterStream;
                var ipAddress = new byte[4];
                Array.Copy(sdbParameter, 22, ipAddress, 0, 4);
                IpAddressProfinetController = new IPAddress(ipAddress);
            }
            catch (Exception)
            {
                IpAddressProfinetController = null;
            }
        }

        /// <summary>
        /// Reads a whole .PG file and converts it to a system data block, giving null for an empty
        /// file. Exceptions such as a missing file are not caught here and reach the calling
        /// loader's catch, while the finally block still closes the stream.
        /// </summary>
        private IVPS7SystemDataBlock LoadSystemDataBlock(string sdbFilePath)
        {
            FileStream fs = null;
            try
            {
                fs = File.Open(sdbFilePath, FileMode.Open, FileAccess.Read);
                var reader = new BinaryReader(fs);
                var data = reader.ReadBytes((int) fs.Length);

                return data.Length == 0 ? null : VPS7PGConverter.ConvertToSdbFormat(data);
            }
            finally
            {
                fs?.Close();
            }
        }

        #endregion
    }
}
