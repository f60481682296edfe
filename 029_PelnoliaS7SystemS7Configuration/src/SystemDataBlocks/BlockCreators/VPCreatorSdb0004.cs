/*
 * Builds the download byte stream for system data block 4 on top of the base stream. It adds a
 * parameter block of time-stamp sections covering the configuration's system data blocks, then a
 * component block describing the CPU, then a trailer. Length fields are patched into fixed offsets
 * of the base stream as each part is added. The finished bytes are stored in the block's header
 * length and Stream. Blocks of any other type get the base stream unchanged.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators
{
    internal static class VPCreatorSdb0004
    {
        #region internal static members

        internal static byte[] CreateBinaryStream(IVPS7SystemDataBlock sdb)
        {
            var sdb4 = sdb as VPS7SystemDataBlock0004;
            var binary = VPBaseCreatorSdb.CreateBinaryStream(sdb);
            if (sdb4 != null)
            {
                // Both lengths are zeroed first so they hold only what this run adds; the helper
                // methods set them again.
                sdb.SystemBlockHeader.ByteLenghtParameterData = 0;
                sdb.SystemBlockHeader.ByteLenghtComponentsData = 0;

                // die Komponenteninfos
                var cpuDevice = sdb4.ItemOwner.ItemOwner.ItemOwner  as VPCpu300Device;
                // The CPU device is found three owners up; if that chain does not lead to a
                // VPCpu300Device, the base stream is returned without time stamps or components.
                if (cpuDevice == null) { return binary; }               // falsch konfigurierte CPU

                // Only the first CPU component is used for the component infos.
                var cpuComponent = cpuDevice.CpuComponents.ElementAt(0) as VPComponentCpu;
                var config = sdb4.ItemOwner as VPS7HardwareConfiguration;
                if (cpuComponent == null || config == null) { return binary; }  // falsch konfigurierte CPU

                // jetzt kann es mit SDB 04 weitergehen
                // ParameterBlock 04 beinhaltet den Zeitstempel der Blöcke
                var timeStampBinary = CreateTimeStamps(binary, config, sdb4);
                binary = GeneralFunctions.AddByteArray(new[] { binary, timeStampBinary });

                // jetzt kommt der ComponentBlock 04 (und damit die
                // Component-Infos)
                binary = GeneralFunctions.AddByteArray(new[] { binary, CreateBinaryForComponentInfos(sdb4, cpuComponent) });

                // an Stelle 30 und 31 muss man die Gesamten Bytes der beiden Blöcke schreiben
                ByteHelper.Instance.UShort0 = sdb4.SystemBlockHeader.ByteLenghtComponentsData;
                // Bytes 30 and 31 receive the component length with Byte1 first; this must follow
                // CreateBinaryForComponentInfos, which sets that length.
                binary[30] = ByteHelper.Instance.Byte1;
                binary[31] = ByteHelper.Instance.Byte0;

                // der Component-Stream braucht einen Trail-Block und sonst nichts!
                sdb.TrailBlock.WithStep7String = false;
                // The trailer is built without the Step 7 string and appended last, so the total
                // length written next includes it.
                binary = GeneralFunctions.AddByteArray(new[] { binary, sdb.TrailBlock.CreateBinaryStream() });

                // die gesamte Länge merken
                ByteHelper.Instance.Integer0 = binary.Length;
                // The total length fills bytes 8 to 11, Byte3 first; each byte is read right after
                // Integer0 is set, before anything else sets it.
                binary[8] = ByteHelper.Instance.Byte3;
                binary[9] = ByteHelper.Instance.Byte2;
                binary[10] = ByteHelper.Instance.Byte1;
                binary[11] = ByteHelper.Instance.Byte0;

                // die Header Infos anpassen
                sdb4.Header.ByteLenght = binary.Length;

                // Stream setzen
                sdb4.Stream = binary;
            }

            return binary;
        }

        #endregion

        #region private static members

        /// <summary>
        /// Lays out the parameter data as a two-byte section count, one two-byte offset per
        /// section, then each section's bytes in the same order, and records its length and stream
        /// on the block.
        /// </summary>
        private static byte[] CreateTimeStamps(byte[] binary, VPS7HardwareConfiguration hwConfiguration, VPS7SystemDataBlock0004 sdb4)
        {
            sdb4.S7Sdb4Sections = CreateTimeStampSections(hwConfiguration);
            // With three sections, the table is 2 + 2 * 3 = 8 bytes before any section data.
            var length = 2 + 2 * sdb4.S7Sdb4Sections.Count;
            var infoBinary = new byte[length];

            // The count is written with Byte0 at index 0 and Byte1 at index 1, while the offsets
            // below are written Byte1 first.
            ByteHelper.Instance.Integer0 = sdb4.S7Sdb4Sections.Count;
            infoBinary[0] = ByteHelper.Instance.Byte0;
            infoBinary[1] = ByteHelper.Instance.Byte1;

            // Offsets count from the start of this parameter data, so the first section starts
            // right after the table; sections of 10, 20 and 5 bytes get offsets 8, 18 and 38, for
            // 43 bytes in total.
            var offset = infoBinary.Length;
            for (int i = 0; i < sdb4.S7Sdb4Sections.Count; i++)
            {
                ByteHelper.Instance.Integer0 = offset;
                infoBinary[2 + 2 * i] = ByteHelper.Instance.Byte1;
                infoBinary[3 + 2 * i] = ByteHelper.Instance.Byte0;
                infoBinary = GeneralFunctions.AddByteArray(new[] { infoBinary, sdb4.S7Sdb4Sections[i].Bytes });
                offset += sdb4.S7Sdb4Sections[i].Bytes.Length;
            }
            // den ParameterBlock updaten
            length = infoBinary.Length;
            // The cast to ushort keeps only the low 16 bits if the parameter data grows past 65535
            // bytes.
            sdb4.SystemBlockHeader.ByteLenghtParameterData = (ushort)length;

            ByteHelper.Instance.UShort0 = sdb4.SystemBlockHeader.ByteLenghtParameterData;
            binary[34] = ByteHelper.Instance.Byte1;
            binary[35] = ByteHelper.Instance.Byte0;
            sdb4.ParameterBlock.ParameterStream = infoBinary;

            return infoBinary;
        }

        /// <summary>
        /// Builds two or three sections: downloadable blocks numbered below 1000, downloadable
        /// blocks numbered above 1000, and block 4 itself when the configuration holds one.
        /// </summary>
        private static Collection<VPS7Sdb4Section> CreateTimeStampSections(VPS7HardwareConfiguration hwConfiguration)
        {
            var sections = new Collection<VPS7Sdb4Section>();
            var section = new VPS7Sdb4Section
            {
                Blocks = hwConfiguration.SystemDataBlocks.Where(b => b.Header.BlockNumber < 1000 && b.Header.BlockNumber != 4 && b.IsDownloadable)
            };
            // Blocks is a deferred Where query, so it is evaluated against the configuration's
            // block list when CreateBinary reads it.
            section.CreateBinary();
            sections.Add(section);

            // A block numbered exactly 1000 falls into neither of the first two sections.
            section = new VPS7Sdb4Section
            {
                Blocks = hwConfiguration.SystemDataBlocks.Where(b => b.Header.BlockNumber > 1000 && b.Header.BlockNumber != 4 && b.IsDownloadable)
            };
            section.CreateBinary();
            sections.Add(section);

            // einen Abschnitt für SDB 4 einfügen (wird sonst nicht mitgeschickt)
            section = new VPS7Sdb4Section
            {
                Blocks = hwConfiguration.SystemDataBlocks.Where(b => b.Header.BlockNumber == 4)
            };
            // The block 4 section skips the IsDownloadable filter and is added only when such a
            // block exists, so no empty third section is written.
            if (section.Blocks.Count() != 0)
            {
                section.CreateBinary();
                sections.Add(section);
            }
            return sections;
        }

        /// <summary>
        /// Builds the component block: a component count of 2, two fixed header entries, the CPU
        /// slot number, a zero byte and the CPU's four-byte type code. It then stores the block's
        /// length and bytes on the system data block.
        /// </summary>
        private static byte[] CreateBinaryForComponentInfos(IVPS7SystemDataBlock sdb, VPBusComponent cpuComponent)
        {
            var bytes = new VPBinary();
            //Anzahl der Comps
            bytes.AppendTwoBytes(2);

            //"Headereinträge"
            // bei den nicht gültigen müssen die bytes auch enthalten sein
            bytes.AppendBytes(new byte[] { 0x0C, 0x56, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
            bytes.AppendBytes(new byte[] { 0x0C, 0x50, 1, 0, 0, 0 });

            // und dann die m_uiSlotNumber
            bytes.AppendByte((byte)cpuComponent.SlotNumber);

            //Puffer für den byte "nst" (noch auf 0x00)
            bytes.AppendByte(0x00);

            //byte0 - byte3 vTypecode
            ByteHelper.Instance.Integer0 = cpuComponent.VBusTypeCode;
            // The type code is appended Byte0 first, through Byte3 last.
            bytes.AppendByte(ByteHelper.Instance.Byte0);
            bytes.AppendByte(ByteHelper.Instance.Byte1);
            bytes.AppendByte(ByteHelper.Instance.Byte2);
            bytes.AppendByte(ByteHelper.Instance.Byte3);

            // This length is what the caller later copies into bytes 30 and 31 of the stream.
            sdb.SystemBlockHeader.ByteLenghtComponentsData = (ushort)bytes.Length;
            sdb.ComponentBlock.ComponentInfoStream = bytes.Bytes;

            return bytes.Bytes;
        }
        #endregion
    }
}
