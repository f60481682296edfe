/*
 * Builds the binary stream for a system data block of type 0x07d4 and writes it back into the
 * block. VPBaseCreatorSdb supplies the base stream. For VPS7SystemDataBlock2004 instances a
 * parameter section follows, built from a default resource or from controller info blocks. A trail
 * block is appended last. Length fields are patched into the stream at fixed offsets after each
 * append, and the block's header lengths, parameter stream, header length and Stream are updated
 * too.
 */
using System.Linq;

using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Defaults;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.BlockCreators
{
    /// <summary>
    ///     Creator for SDBs
    /// </summary>
    public class VPCreatorSdb2004 : IVPSdbCreator
    {
        /// <summary>
        /// The creator has no fields of its own, so one object can serve every call.
        /// </summary>
        public static VPCreatorSdb2004 Instance = new VPCreatorSdb2004();

        #region methods

        /// <summary>
        ///     Gets the ability of the component to read and create the specified os block.
        /// </summary>
        /// <param name="typeIdentifier">TypeIdentifier to check</param>
        /// <returns>true if the creator can create a component of the given typeId, otherwise false</returns>
        public bool CanCreate(int typeIdentifier)
        {
            // 0x07d4 is 2004 decimal, matching the block type this creator handles.
            return typeIdentifier == 0x07d4;
        }

        /// <summary>
        ///     Creates the specified  instance.
        /// </summary>
        /// <param name="sdb">The system data block to create.</param>
        /// <returns></returns>
        public byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb)
        {
            VPLoggingFunctions.Debug(this, "CreateStream");
            var result = VPBaseCreatorSdb.CreateBinaryStream(sdb);


            // Both lengths start at zero; the components length is never raised here, and a block
            // that is not a VPS7SystemDataBlock2004 keeps a zero parameter length.
            sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
            sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;
            var sdb2004 = sdb as VPS7SystemDataBlock2004;
            if (sdb2004 != null)
            {
                // The extension header always leads the parameter section; the remaining data is
                // appended after it.
                var paramByteArray = sdb2004.ExtensionHeader.CreateBinary(null);

                if (sdb2004.PnController == null)
                {
                    // Without a PnController the default parameters are used, with bytes 74 and 75
                    // replaced by an address when one can be found.
                    var defaultParams = Resource.DefaultParamsSdb2004;
                    if (sdb2004.Connections != null && sdb2004.Connections.Any())
                    {
                        // ByteHelper.Instance is shared: Integer0 is set and its byte properties
                        // are read right away, so these steps must stay together.
                        ByteHelper.Instance.Integer0 = sdb2004.Connections.First().CpStartAddress;
                        defaultParams[74] = ByteHelper.Instance.Byte1;
                        defaultParams[75] = ByteHelper.Instance.Byte0;
                    }
                    else
                    {
                        var cfg = sdb2004.ItemOwner as VPS7HardwareConfiguration;
                        if (cfg != null)
                        {
                            var addressManager = cfg.AddressManager as VPAdressManager;
                            if (addressManager != null)
                            {
                                // Walks down from the top of the input area past occupied
                                // addresses; with InputAddressArea 1024 and entries 1023 and 1022
                                // taken, the result is 1021.
                                uint endAdress = addressManager.InputAddressArea - 1;
                                while (addressManager.InputAdressImage.AdressImageEntries.ContainsKey(endAdress))
                                    endAdress--;
                                ByteHelper.Instance.Integer0 = (int) endAdress;
                                defaultParams[74] = ByteHelper.Instance.Byte1;
                                defaultParams[75] = ByteHelper.Instance.Byte0;
                            }
                        }
                    }
                    paramByteArray = GeneralFunctions.AddByteArray(paramByteArray, defaultParams);
                }
                else
                {
                    // With a controller, the net info, controller info and first unknown block are
                    // appended in this order.
                    paramByteArray = GeneralFunctions.AddByteArray(paramByteArray, sdb2004.NetInfoBlock.CreateBinary());
                    paramByteArray = GeneralFunctions.AddByteArray(paramByteArray, sdb2004.ControllerInfoBlock.CreateBinary());
                    paramByteArray = GeneralFunctions.AddByteArray(paramByteArray, sdb2004.UnknownBlock01.CreateBinary());
                    // The second unknown block is added only when OB61 synchronous mode is active.
                    if (sdb2004.PnController.IsOb61SynchronModeActive)
                        paramByteArray = GeneralFunctions.AddByteArray(paramByteArray, sdb2004.UnknownBlock02.CreateBinary());
                }
                // The length is stored before the parameter section is appended, so bytes 34 and
                // 35 of the stream can be patched with it.
                sdb.SystemBlockHeader.ByteLenghtParameterData = (ushort)paramByteArray.Length;
                sdb.ParameterBlock.ParameterStream = paramByteArray;
                result = GeneralFunctions.AddByteArray(result, paramByteArray);
                ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtParameterData;
                result[34] = ByteHelper.Instance.Byte1;
                result[35] = ByteHelper.Instance.Byte0;
            }

            // Bytes 30 and 31 receive the components length, which stays zero in this method.
            ByteHelper.Instance.UShort0 = sdb.SystemBlockHeader.ByteLenghtComponentsData;                 //  UsedSpace for ElemtType
            result[30] = ByteHelper.Instance.Byte1;
            result[31] = ByteHelper.Instance.Byte0;

            // Trail settings must be set before the trail is serialized and appended.
            sdb.TrailBlock.WithStep7String = false;
            ((VPSDBTrailBlock)sdb.TrailBlock).TrailType = VPSDBTrailBlock.VPTrailTypes.NetronTrailType;
            sdb.TrailBlock.Version = (int)sdb.Version;
            result = GeneralFunctions.AddByteArray(result, sdb.TrailBlock.CreateBinaryStream());

            // Bytes 8 to 11 get the full stream length, trail included, so this has to come after
            // the last append.
            ByteHelper.Instance.Integer0 = result.Length;
            result[8] = ByteHelper.Instance.Byte3;               //  UsedSpace for Block
            result[9] = ByteHelper.Instance.Byte2;
            result[10] = ByteHelper.Instance.Byte1;
            result[11] = ByteHelper.Instance.Byte0;


            ((IVPS7Block)sdb).Header.ByteLenght = result.Length;
            ((IVPBinaryContentOwner)sdb).Stream = result;
            VPLoggingFunctions.Debug(this, "Länge: " + result.Length);
            return result;
        }

        #endregion
    }
}
