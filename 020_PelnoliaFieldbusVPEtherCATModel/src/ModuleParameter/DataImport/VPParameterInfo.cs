/*
 * Holds where one device parameter sits in a parameter block (bit and byte offset and size), plus
 * its subindex, default bytes, name and access rights. It is built either by copying another
 * parameter to a new byte offset or from an EcInfoOdDataTypeSubItem and its object info.
 * Properties have private setters, so the values fixed by a constructor cannot be changed from
 * outside.
 */
using System.Linq;
using EcEniEngine;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter.DataImport
{
    internal class VPParameterInfo : IVPEthercatDeviceParameterInfo
    {
        /// <summary>
        /// Takes every value from the source except the position, which is rebuilt from byteOffset.
        /// For example, byteOffset 3 gives ByteOffset 3 and BitOffset 24.
        /// </summary>
        internal VPParameterInfo(IVPEthercatDeviceParameterInfo parameterToClone, uint byteOffset)
        {
            BitOffset = byteOffset * 8;
            ByteOffset = byteOffset;
            BitSize = parameterToClone.BitSize;
            ByteSize = parameterToClone.ByteSize;
            SubIndex = parameterToClone.SubIndex;
            DefaultValue = parameterToClone.DefaultValue;
            Name = parameterToClone.Name;
            AccessRights = parameterToClone.AccessRights;
        }

        /// <summary>
        /// BitOffset is counted past the leading subindexNullBitSize bits, and the byte values are
        /// whole-byte truncations. For example, BitOffs 48 with subindexNullBitSize 16 gives
        /// BitOffset 32 and ByteOffset 4, and bitSize 12 gives ByteSize 1.
        /// </summary>
        internal VPParameterInfo(EcInfoOdDataTypeSubItem parameterData, EcInfoOdObjectInfo parameterOdEntryInfoElement, uint subindexNullBitSize, uint bitSize)
        {
            BitOffset = parameterData.BitOffs - subindexNullBitSize;

            // The default value comes from the first sub item whose name matches. If none matches,
            // DefaultValue stays null.
            var subItem = parameterOdEntryInfoElement.SubItems.FirstOrDefault((si) => si.Name == parameterData.Name);
            if (subItem != null)
                DefaultValue = subItem.Info.DefaultData;

            Name = parameterData.Name;
            SubIndex = parameterData.SubIndex;
            AccessRights = parameterData.Flags.Access;

            ByteOffset = BitOffset / 8;
            BitSize = bitSize;
            ByteSize = bitSize / 8;
        }

        #region IVPEthercatDeviceParameterInfo Members

        public uint BitOffset { get; private set; }
        public uint ByteOffset { get; private set; }
        public uint BitSize { get; private set; }
        public uint ByteSize { get; private set; }
        public uint? SubIndex { get; private set; }
        public byte[] DefaultValue { get; private set; }
        public string Name { get; private set; }
        public EcInfoOdAccess AccessRights { get; private set; }

        #endregion
    }
}
