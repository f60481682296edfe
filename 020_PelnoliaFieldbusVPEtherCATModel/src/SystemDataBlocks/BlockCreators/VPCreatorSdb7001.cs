/*
 * Builds the binary image of a 7001 system data block for an EtherCAT master. It starts from the
 * base block stream. When the block really is a VPS7SystemDataBlock7001, it fills three sub-blocks
 * from the EtherCAT configuration and from optional master parameters. It then writes the
 * extension header, a 4-byte length field and the sub-blocks into a parameter stream, and appends
 * that stream to the base stream. Finally it patches lengths at fixed header offsets, appends the
 * trail block and stores the header lengths, parameter stream and final stream back on the sdb
 * object. Every integer-to-byte split goes through the shared ByteHelper.Instance, so each
 * assignment must be read back before the helper is assigned again.
 */
using System.Linq;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockCreators
{
    using System;
    using S7System.S7Configuration;
    using S7System.S7Configuration.SystemDataBlocks;
    using S7System.S7Configuration.SystemDataBlocks.BlockCreators;
    using VPSystem.VPFunctions;
    using VPSystem.VPObjects.Bus;
    using Implementations;
    using SubBlocks;
    using EcCore;

    /// <summary>
    /// This class is the creator for a SDB 7001.
    /// </summary>
    internal class VPCreatorSdb7001 : IVPSdbCreator
    {
        /// <summary>
        /// Gets an instance of the VPCreatorSdb7001 class.
        /// </summary>
        public static VPCreatorSdb7001 Instance = new VPCreatorSdb7001();

        /// <summary>
        /// This method determines if the the type identifier is right for the creator.
        /// </summary>
        /// <param name="typeIdentifier">This parameter is the type identifier.</param>
        /// <returns>This method returns „true“ if the type identifier is 7001.</returns>
        public bool CanCreate(Int32 typeIdentifier)
        {
            return typeIdentifier == VPS7SystemDataBlock7001.Sdb7001TypeIdentifier;
        }

        /// <summary>
        /// This method creates a binary stream of a system data block.
        /// </summary>
        /// <param name="sdb">This parameter is a reference to the <see cref="VPS7SystemDataBlock7001"/> object.</param>
        /// <returns>This method returns a binary array of specfic instance of the <see cref="VPS7SystemDataBlock7001"/> class.</returns>
        public byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb)
        {
            // The base stream holds the block header, whose bytes at offsets 8–11, 30–31 and 34–35
            // are overwritten further down, so later appends must only add to its end.
            var subStream = VPBaseCreatorSdb.CreateBinaryStream(sdb);

            // Both lengths start at zero; ByteLenghtComponentsData is never changed afterwards, so
            // bytes 30–31 always end up as zero.
            sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
            sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;

            // If the block is not a 7001 instance, no parameter data is added, bytes 34–35 are
            // left as the base creator wrote them, and only the trail and total length are
            // applied.
            var vpSdb7001 = sdb as VPS7SystemDataBlock7001;
            if (vpSdb7001 != null)
            {
                // Despite its name, lastPosition holds the serialized extension header bytes,
                // which begin the parameter stream.
                var lastPosition = vpSdb7001.ExtensionHeader.CreateBinary(null);
                var ethercatConfiguration = vpSdb7001.MasterElement.EthercatConfiguration;
                var ethercatDevice = ethercatConfiguration.EthercatModelInstance.EthercatDevice;

                // befPosition marks where a 4-byte placeholder is appended; it is overwritten with
                // the length of the placeholder plus the sub-blocks once these are serialized.
                var befPosition = lastPosition.Length;
                lastPosition = GeneralFunctions.AddByteArray(lastPosition, new byte[4]);

                vpSdb7001.SubBlock01.EniFileLenght = vpSdb7001.MasterElement.EthercatConfiguration.ActualEniFile.Length;
                vpSdb7001.SubBlock02.BusCycleTime = (Int32)ethercatDevice.SettingsData.Settings.CycleTimeUs;
                vpSdb7001.SubBlock03.BusCycleTime = (Int32)ethercatDevice.SettingsData.Settings.CycleTimeUs;
                vpSdb7001.SubBlock03.CountOfSlaves = ethercatConfiguration.AdressManager.CountOfSlaves;
                vpSdb7001.SubBlock03.ByteSizeProcessImageInput = ethercatConfiguration.AdressManager.IoMapping.ByteSizeProcessImageInput;
                vpSdb7001.SubBlock03.ByteSizeProcessImageOutput = ethercatConfiguration.AdressManager.IoMapping.ByteSizeProcessImageOutput;
                // Counts the slaves whose ENI slave entry reports membership in a group.
                vpSdb7001.SubBlock03.OptionalSlavesCount = ethercatDevice.Slaves.Count(slave => slave.EniSlave.IsMemberOfGroup());

                // The timeout is optional: if the key is missing or its value is not an integer,
                // the sub-block keeps whatever value it already had.
                if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey("MasterStateChangeTimeout"))
                {
                    int value;
                    if (int.TryParse(ethercatDevice.Emi.ParamsGrp.Properties["MasterStateChangeTimeout"].Value, out value))
                    {
                        vpSdb7001.SubBlock03.MasterStateChangeTimeout = value;
                    }
                }

                // Same optional-key pattern for the distributed clock settings in sub-block 02.
                SetDistributedClockParameters(vpSdb7001.SubBlock02, ethercatDevice);

                vpSdb7001.SubBlock03.ContinuousPropagationCompensation = (UInt16) (ethercatDevice.SettingsData.Settings.ContinuousRunTimeMeasuring ? 1 : 0);

                // A slave counts as DC-capable only if its Configuration is an EcCore.EcSlave
                // whose information both supports DC and reports it enabled; any other
                // configuration type is treated as not DC-capable.
                Func<AddressManager.VPEcSlaveVm, bool> dcSupported = 
                    slave => slave.Configuration is EcCore.EcSlave && ((EcCore.EcSlave)slave.Configuration).EniSlave.SlaveConfig.Information.DcSupported &&
                             ((EcCore.EcSlave)slave.Configuration).EniSlave.SlaveConfig.Information.Dc.DcEnabled();

                // Set to 1 as soon as one slave matches the predicate, 0 when none do or the slave
                // list is empty.
                vpSdb7001.SubBlock03.DistributedClockes = !ethercatConfiguration.AdressManager.Slaves.Where(dcSupported).Any() ? (ushort) 0 : (ushort) 1;

                // Version 0 leaves AutoPolling and ReInitAfterSlaveErrors at their current values;
                // any higher version forces both to 1.
                if (vpSdb7001.Version > 0)
                {
                    vpSdb7001.SubBlock03.AutoPolling = 1;
                    vpSdb7001.SubBlock03.ReInitAfterSlaveErrors = 1;
                }

                var paramterBlockStream = lastPosition;

                // Sub-blocks are appended in the fixed order 01, 02, 03 after the placeholder.
                paramterBlockStream = GeneralFunctions.AddByteArray(
                    paramterBlockStream,
                    vpSdb7001.SubBlock01.CreateBinary());
                paramterBlockStream = GeneralFunctions.AddByteArray(
                    paramterBlockStream,
                    vpSdb7001.SubBlock02.CreateBinary());
                paramterBlockStream = GeneralFunctions.AddByteArray(
                    paramterBlockStream,
                    vpSdb7001.SubBlock03.CreateBinary());

                // The stored length counts from the placeholder start, so it includes the 4
                // placeholder bytes but not the extension header. Example: header 20 bytes,
                // sub-blocks 60 bytes gives a stream of 84 and a value of 84 − 20 = 64, written at
                // positions 20–23.
                ByteHelper.Instance.Integer0 = paramterBlockStream.Length - befPosition;
                // The pre-increments move befPosition so the four bytes are written in order
                // Byte3, Byte2, Byte1, Byte0.
                paramterBlockStream[befPosition] = ByteHelper.Instance.Byte3;
                paramterBlockStream[++befPosition] = ByteHelper.Instance.Byte2;
                paramterBlockStream[++befPosition] = ByteHelper.Instance.Byte1;
                paramterBlockStream[++befPosition] = ByteHelper.Instance.Byte0;

                // The cast to UInt16 keeps only the low 16 bits of the parameter stream length.
                sdb.SystemBlockHeader.ByteLenghtParameterData =
                    (UInt16)paramterBlockStream.Length;
                sdb.ParameterBlock.ParameterStream =
                    paramterBlockStream;

                // Parameter data is appended after the base stream, so the fixed header offsets
                // patched below stay valid.
                subStream = GeneralFunctions.AddByteArray(subStream, paramterBlockStream);

                // Writes the parameter data length into header bytes 34 and 35, Byte1 first.
                ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
                subStream[+34] = ByteHelper.Instance.Byte1;
                subStream[+35] = ByteHelper.Instance.Byte0;
            }

            // Runs for every block type and writes the component data length, always zero here,
            // into header bytes 30 and 31.
            ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtComponentsData;
            subStream[30] = ByteHelper.Instance.Byte1;
            subStream[31] = ByteHelper.Instance.Byte0;

            // The trail is configured before serializing it: no Step 7 string, the block's
            // version, and trail type Unused; the direct cast throws if TrailBlock is not a
            // VPSDBTrailBlock.
            sdb.TrailBlock.WithStep7String = false;
            sdb.TrailBlock.Version = (Int32) sdb.Version;
            ((VPSDBTrailBlock)sdb.TrailBlock).TrailType = VPSDBTrailBlock.VPTrailTypes.Unused;

            subStream =
                GeneralFunctions.AddByteArray(
                    subStream,
                    sdb.TrailBlock.CreateBinaryStream());

            // The total length, now including the trail, is written into header bytes 8–11.
            ByteHelper.Instance.Integer0 = subStream.Length;
            subStream[8] = ByteHelper.Instance.Byte3;
            subStream[9] = ByteHelper.Instance.Byte2;
            subStream[10] = ByteHelper.Instance.Byte1;
            subStream[11] = ByteHelper.Instance.Byte0;

            // The header length and stream are stored on the sdb as well as returned, so the
            // object reflects the last call.
            sdb.Header.ByteLenght = subStream.Length;
            sdb.Stream = subStream;
            return subStream;
        }

        /// <summary>
        /// Copies up to eight optional integer distributed clock settings from the master parameter
        /// group into sub-block 02. Each key is checked and parsed on its own; an absent key or a
        /// value that Int32.TryParse rejects leaves that field unchanged. The containKey and value
        /// variables are reused for every key.
        /// </summary>
        private void SetDistributedClockParameters(VPS7Sdb7001SubBlock02 subBlock, EcDevice ethercatDevice)
        {
            var containKey = "DcTimeout";
            Int32 value;

            if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey(containKey))
            {
                if (Int32.TryParse(ethercatDevice.Emi.ParamsGrp.Properties[containKey].Value, out value))
                {
                    subBlock.DcTimeout = value;
                }
            }

            containKey = "DcDevLimit";
            if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey(containKey))
            {
                if (Int32.TryParse(ethercatDevice.Emi.ParamsGrp.Properties[containKey].Value, out value))
                {
                    subBlock.DcDevLimit = value;
                }
            }
            
            containKey = "DcSettleTime";
            if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey(containKey))
            {
                if (Int32.TryParse(ethercatDevice.Emi.ParamsGrp.Properties[containKey].Value, out value))
                {
                    subBlock.DcSettleTime = value;
                }
            }

            containKey = "DcTotalBurstLength";
            if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey(containKey))
            {
                if (Int32.TryParse(ethercatDevice.Emi.ParamsGrp.Properties[containKey].Value, out value))
                {
                    subBlock.DcTotalBurstLength = value;
                }
            }

            containKey = "DcBurstBulk";
            if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey(containKey))
            {
                if (Int32.TryParse(ethercatDevice.Emi.ParamsGrp.Properties[containKey].Value, out value))
                {
                    subBlock.DcBurstBulk = value;
                }
            }

            containKey = "DcMode";
            if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey(containKey))
            {
                if (Int32.TryParse(ethercatDevice.Emi.ParamsGrp.Properties[containKey].Value, out value))
                {
                    subBlock.DcMode = value;
                }
            }

            containKey = "DcCtrlSetValue";
            if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey(containKey))
            {
                if (Int32.TryParse(ethercatDevice.Emi.ParamsGrp.Properties[containKey].Value, out value))
                {
                    subBlock.DcCtrlSetValue = value;
                }
            }

            containKey = "DcInSyncLimit";
            if (ethercatDevice.Emi.ParamsGrp.Properties.ContainsKey(containKey))
            {
                if (Int32.TryParse(ethercatDevice.Emi.ParamsGrp.Properties[containKey].Value, out value))
                {
                    subBlock.DcInSyncLimit = value;
                }
            }
        }
    }
}
