using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockCreators
{
    /// <summary>
    /// Creator of the binary stream of a SDB 2002 (PROFINET controller interface): extension
    /// header and H1 parameter block, then the trail.
    /// </summary>
    public class VPCreatorSdb2002 : IVPSdbCreator
    {
        public static VPCreatorSdb2002 Instance = new VPCreatorSdb2002();

        public bool CanCreate(int typeIdentifier)
        {
            return typeIdentifier == 2002;
        }

        public byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb)
        {
            VPLoggingFunctions.Debug(this, "CreateStream");
            var result = VPBaseCreatorSdb.CreateBinaryStream(sdb);
            // Both lengths are reset first, so a block that is not a 2002 gets zero parameter
            // length.
            sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
            sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;
            if (sdb is VPS7SystemDataBlock2002 sdb2002)
            {
                // The parameter data is the extension header followed by the H1 block, in that
                // order.
                var stream = GeneralFunctions.AddByteArray(sdb2002.ExtensionHeader.CreateBinary(null), sdb2002.Header1Block.CreateBinary());
                sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort)stream.Length;
                sdb.ParameterBlock.ParameterStream = stream;
                result = GeneralFunctions.AddByteArray(result, stream);
                // Lengths are written big-endian: parameter data into bytes 34-35.
                ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
                // High byte first: a length of 0x0124 puts 0x01 into byte 34 and 0x24 into byte
                // 35. The base stream must be at least 36 bytes long.
                result[34] = ByteHelper.Instance.Byte1;
                result[35] = ByteHelper.Instance.Byte0;
            }
            // The component data length is always zero here, so bytes 30-31 are always 0.
            ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtComponentsData;
            result[30] = ByteHelper.Instance.Byte1;
            result[31] = ByteHelper.Instance.Byte0;

            sdb.TrailBlock.WithStep7String = false;
            ((VPSDBTrailBlock)sdb.TrailBlock).TrailType = VPSDBTrailBlock.VPTrailTypes.Original;
            sdb.TrailBlock.Version = (int)sdb.Version;
            // The trail is appended before the total length is taken, so the length counts the
            // trail.
            result = GeneralFunctions.AddByteArray(result, sdb.TrailBlock.CreateBinaryStream());

            // The total length, trail included, goes into bytes 8-11.
            ByteHelper.Instance.Integer0 = result.Length;
            // A total of 300 bytes (0x0000012C) is written as 00 00 01 2C.
            result[8] = ByteHelper.Instance.Byte3;
            result[9] = ByteHelper.Instance.Byte2;
            result[10] = ByteHelper.Instance.Byte1;
            result[11] = ByteHelper.Instance.Byte0;
            sdb.Header.ByteLenght = result.Length;
            sdb.Stream = result;
            return result;
        }
    }
}
