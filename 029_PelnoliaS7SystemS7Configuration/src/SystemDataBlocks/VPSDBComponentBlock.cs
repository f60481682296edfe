/*
 * Copies the component section out of a system data block's binary image and parses it into
 * component info entries. Offsets and lengths come from the owning block's headers, so those
 * headers must be filled first. ExtractBinaryStream also parses the entries, while
 * LoadBinaryStream only copies the raw bytes.
 */
using System;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Describes the infrastructure of the several S7 Devices. It defines for example
    /// the Hardware, the Firmware and the Parameter being used by the device.
    /// </summary>
    internal class VPSDBComponentBlock : VPS7SystemDataSubBlock, IVPSDBComponentBlock
    {
        private IVPS7SystemDataBlock _owner;

        public ushort CountOfComponentInfos { get; set; }

        public VPS7BaugruppenInfos ComponentInfos { get; set; }

        public byte[] ComponentInfoStream { get; set; }

        public VPSDBComponentBlock(IVPS7SystemDataBlock owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Returns false without changing any property when there is no owner. Returns false with
        /// an empty stream and a zero count when the owner reports no component data. True means
        /// the section was copied and parsed.
        /// </summary>
        public bool ExtractBinaryStream(byte[] stream)
        {
            if (_owner == null)
            {
                return false;
            }

            if (_owner.SystemBlockHeader.ByteLenghtComponentsData == 0)
            {
                ComponentInfoStream = new byte[0];
                CountOfComponentInfos = 0;
                return false;
            }

            // +36 wegen der festen größe des headers;
            var indexStartComponent = S7Block.S7BlockHeader.HEADERLENGHT + _owner.SystemBlockHeader.ByteLenghtParameterData;

            // Blocks with the extended header identifier carry a station header before the usual
            // header. The start offset is therefore rebuilt as extended header length plus
            // standard header length plus parameter data length.
            if (_owner.Header.Identifier == S7Block.S7BlockHeader.HEADERIDENTIFIER_PLUS)
            {
                //CPUSdb

                indexStartComponent = S7Block.S7BlockHeader.HEADERLENGHT_PLUS;  // Länge des Stations-Headers;  
                indexStartComponent = indexStartComponent + S7Block.S7BlockHeader.HEADERLENGHT; //StatusHeader Länge                
                indexStartComponent = indexStartComponent + _owner.SystemBlockHeader.ByteLenghtParameterData; 
            }

            // For example, with 100 bytes of parameter data and 50 bytes of component data under
            // the standard header, the stream must hold at least HEADERLENGHT + 150 bytes, or
            // nothing is copied.
            if (stream.Length < indexStartComponent + _owner.SystemBlockHeader.ByteLenghtComponentsData)
            {
                return false;
            }

            ComponentInfoStream = new byte[_owner.SystemBlockHeader.ByteLenghtComponentsData];
            Array.Copy(stream, indexStartComponent, ComponentInfoStream, 0, _owner.SystemBlockHeader.ByteLenghtComponentsData);

            // The first two bytes are read in reversed order as the entry count, and a section of
            // two bytes or fewer yields zero entries.
            CountOfComponentInfos = ComponentInfoStream.Length <= 2 ? (ushort)0 : ByteHelper.Instance.MakeUShortRev(ComponentInfoStream[0], ComponentInfoStream[1]);

            // Entries are parsed from offset 1 onward, each starting where the previous one's
            // ParseSize ends. The list is replaced on every call.
            var streamIndex = 1;
            ComponentInfos = new VPS7BaugruppenInfos();
            if (ComponentInfoStream.Length > 2)
            {
                for (var i = 0; i < CountOfComponentInfos; i++)
                {
                    var componentInfo = new VPS7BaugruppenInfo(ComponentInfoStream, streamIndex);
                    ComponentInfos.Add(componentInfo);
                    streamIndex += (int)componentInfo.ParseSize;
                }
            }
            
            return true;
        }

        public bool LoadBinaryStream(byte[] stream)
        {
            // Uses a fixed 36-byte offset whatever the header identifier, and leaves the count and
            // parsed entries unchanged.
            var indexStartComponent = 36 + _owner.SystemBlockHeader.ByteLenghtParameterData;

            if (stream.Length < indexStartComponent + _owner.SystemBlockHeader.ByteLenghtComponentsData)
            {
                return false;
            }

            ComponentInfoStream = new byte[_owner.SystemBlockHeader.ByteLenghtComponentsData];
            Array.Copy(stream, indexStartComponent, ComponentInfoStream, 0, _owner.SystemBlockHeader.ByteLenghtComponentsData);

            return true;
        }
    }
}
