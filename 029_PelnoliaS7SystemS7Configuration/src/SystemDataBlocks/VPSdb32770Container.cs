/*
 * Splits a tar file's bytes into consecutive system data blocks of type 32770, numbered upward
 * from a start number. The chunk size depends on whether the owner's communication settings use a
 * serial PC interface. During construction, each chunk is wrapped, serialized with
 * CreateBinaryStream and collected in SdbList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    public class VPSdb32770Container
    {
        private readonly int MaxSizeOfSdb = 999912;
        private readonly int MaxSizeOfSdbSerial = 32768;

        public List<VPSystemDataBlock32770> SdbList { get; set; } = new List<VPSystemDataBlock32770>();

        public VPSdb32770Container(IVPItemOwner owner, ushort startSdbNumber, string fileName, byte[] tarFileByteArray, string filePath)
        {
            Owner = owner;
            StartSdbNumber = startSdbNumber;
            FileName = fileName;
            OriginalPath = filePath;

            TarFileByteArray = tarFileByteArray;
            FileSize = TarFileByteArray.Length;

            CreateSdb32770();
        }

        /// <summary>
        /// Leaves Owner and the tar bytes unset and SdbList empty.
        /// </summary>
        public VPSdb32770Container()
        {
        }

        /// <summary>
        /// For example, 70000 bytes over a serial interface give Ceiling(70000 / 32768) = 3 blocks
        /// of 32768, 32768 and 4464 bytes, numbered start, start+1 and start+2. An empty array
        /// produces no blocks.
        /// </summary>
        private void CreateSdb32770()
        {
            var actualMaxSizeOfSdb = this.MaxSizeOfSdb;

            // The communication settings are taken from the owner two levels up. If that owner
            // lacks the interface, or no serial interface is active, the larger limit stays.
            var cpmOwner = Owner.ItemOwner.ItemOwner as IVPCommunicationManagerOwner;
            var serialCP = cpmOwner?.CommunicationSettings?.ActivePcCommunicationInterface as IVPPcSerialInterface;
            if (serialCP != null)
            {
                actualMaxSizeOfSdb = this.MaxSizeOfSdbSerial;
            }

            var quotient = Math.Ceiling((double)TarFileByteArray.Length / actualMaxSizeOfSdb);

            var actualSdb = this.StartSdbNumber;

            for (var i = 0; i < quotient; i++)
            {
                var byteTemp = TarFileByteArray.Skip(actualMaxSizeOfSdb * i).Take(actualMaxSizeOfSdb).ToArray();

                var sdb32770 = new VPSystemDataBlock32770(actualSdb++, byteTemp, this.Owner,
                    this.FileName);
                sdb32770.CreateBinaryStream();
                SdbList.Add(sdb32770);
            }
        }

        public IVPItemOwner Owner { get; }

        public string FileName { get; set; }
        public int FileSize { get; set; }

        public string OriginalPath { get; set; }

        public ushort StartSdbNumber { get; }

        public byte[] TarFileByteArray { get; }
    }
}
