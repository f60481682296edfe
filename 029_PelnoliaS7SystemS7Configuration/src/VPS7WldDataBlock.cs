/*
 * Packs system data blocks into one concatenated byte stream and splits such a stream back into
 * blocks. The CreateBinaryStream overloads take their blocks from the S7Blocks list, a hardware
 * configuration, a collection, or download objects whose stored Stream is appended as it is.
 * ExtractBinaryStream replaces Stream and S7Blocks: it cuts the input at the length found in each
 * block header and hands each piece to VPS7SystemDataBlockFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration
{
    public class VPS7WldDataBlock : IS7BinarySerialize, IS7BinaryComparer
    {
        public List<S7Block.S7Block> S7Blocks { get; set; }
        public Byte[] Stream { get; set; }

        public VPSdbCompareInformation SdbCompareInformation { get { return (null); } }

        public VPS7WldDataBlock()
        {
            S7Blocks = new List<S7Block.S7Block>();
        }

        public byte[] CreateBinaryStream()
        {
            var stream = new VPBinary();
            foreach (var block in S7Blocks)
            {
                stream.AppendBytes(block.CreateBinaryStream());
            }
            return (stream.Bytes);

        }

        /// <summary>
        /// With allSdbs left true, every block of the configuration is written and the
        /// IsDownloadable filter is discarded; only false restricts output to downloadable blocks.
        /// A block whose CreateBinaryStream throws is left out while the rest are still appended,
        /// and a null configuration gives an empty result.
        /// </summary>
        public byte[] CreateBinaryStream(VPS7HardwareConfiguration hardwareConfiguration, bool allSdbs = true)
        {
            var stream = new VPBinary();
            if (hardwareConfiguration == null) return stream.Bytes;
            var descriptor = from sdb in hardwareConfiguration.SystemDataBlocks
                where (sdb.IsDownloadable)
                select sdb;
            if (allSdbs == true)
                descriptor = hardwareConfiguration.SystemDataBlocks;
            foreach (var block in descriptor)
            {
                try
                {
                    stream.AppendBytes(block.CreateBinaryStream());
                }
                catch (System.Exception)
                {

                }
            }

            return (stream.Bytes);
        }
        public byte[] CreateBinaryStream(System.Collections.ObjectModel.Collection<IVPS7SystemDataBlock> blocks)
        {
            var stream = new VPBinary();

            if (blocks == null) return stream.Bytes;

            foreach (var block in blocks)
            {
                stream.AppendBytes(block.CreateBinaryStream());
            }
            return (stream.Bytes);
        }
        internal byte[] CreateBinaryStream(IEnumerable<IVPDownloadObject> blocks)
        {
            var stream = new VPBinary();

            if (blocks == null) return stream.Bytes;

            foreach (var block in blocks)
            {
                stream.AppendBytes(block.Stream);
            }
            return (stream.Bytes);
        }

        public Boolean ExtractBinaryStream(byte[] stream)
        {
            this.Stream = stream;
            S7Blocks.Clear();
            var position = 0;
            var currentStream = stream;
            // currentStream always holds the bytes after position, so both conditions turn false
            // together. For example, 100 bytes holding blocks of 60 and 40 leave 40 and then 0
            // bytes, ending with two blocks. An empty input returns true with no blocks.
            while ((position < Stream.Length) || (currentStream.Length != 0))
            {
                var header = new VPS7SystemBlockHeader(currentStream);
                var length = header.ByteLenght;
                // A non-positive length, or one beyond the remaining bytes, stops with false and
                // leaves the blocks parsed so far in S7Blocks.
                if (length <= 0 || length > currentStream.Length)
                    return (false);
                var buffer = new Byte[length];
                Array.Copy(currentStream, 0, buffer, 0, length);
                position += length;
                // CreateBlock returns null for non-system-data types, and those are not added to
                // the list.
                var block = VPS7SystemDataBlockFactory.CreateBlock(buffer);
                if (block != null)
                    S7Blocks.Add(block);
                currentStream = new byte[Stream.Length - position];
                Array.Copy(Stream, position, currentStream, 0, currentStream.Length);
            }

            return (true);
        }

        public Boolean LoadBinaryStream(byte[] stream)
        {
            return (false);

        }

        public Boolean Compare(S7Block.S7Block block)
        {
            return (false);

        }

    }
}
