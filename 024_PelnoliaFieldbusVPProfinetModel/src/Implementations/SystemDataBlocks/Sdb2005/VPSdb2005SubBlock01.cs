/*
 * Holds one entry of a 2005 system data block's SubBlock01List: an SDB number, a device type, a
 * device number and an S7 time stamp.
 */
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2005
{
    internal class VPSdb2005SubBlock01 : VPS7SystemDataSubBlock
    {
        public short SdbNumber { get; set; }

        public byte DeviceType { get; set; }

        public byte DeviceNumber { get; set; }

        public S7TimeStamp TimeStamp { get; set; }
    }
}
