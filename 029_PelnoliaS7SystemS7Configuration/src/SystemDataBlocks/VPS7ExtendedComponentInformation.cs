using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Die Korrespondierende Stream-Informationen der Informations Blöcke bestimmter Baugruppen
    /// zusammengefasst
    /// </summary>
    [DebuggerDisplay("ByteSize={ByteSize}", Name="Extended Component Information")]
    internal class VPS7ExtendedComponentInformation
    {
        #region properties

        /// <summary>
        /// Die Differenz der Großenkennung der Baugruppe zum Parseenstream
        /// </summary>
        public uint ByteSize { get; set; }

        /// <summary>
        /// Der Datenstrom als Zwischenspeicher
        /// </summary>
        public byte[] Stream { get; set; }

        /// <summary>
        /// Alle Informationen, die in dieser Baugruppe gespeichert sind, abhängig vom 
        /// Informations ID werden die entsprechenden Daten definiert
        /// </summary>
        public Collection<VPS7ExtendedInformationData> ExtendedInformations { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Byte 0 holds the entry count, and a count above 9 leaves an empty list. An entry is
        /// skipped when its length word is above 1000, negative or below 2, or when its data would
        /// run past the stream. The list can therefore hold fewer than count items.
        /// </summary>
        internal void ExtractBinary()
        {
            ExtendedInformations = new Collection<VPS7ExtendedInformationData>();

            if (Stream == null || Stream.Length == 0)
            {
                return;
            }

            int position = 0;
            int count = Stream[position];
            if (count > 9)
                return;

            for (int z = 0; z < count; ++z)
            {
                var info = new VPS7ExtendedInformationData();
                
                short size = ByteHelper.Instance.MakeShortRev(Stream[position += 1], Stream[position += 1]);
                if (size > 1000 || size < 0)
                    continue;

                // Example: a length word of 10 gives ByteSize 10 and 8 data bytes.
                info.ByteSize = (uint)size;
                size -= 2; // ID zählt mit
                if (size < 0)
                    continue;

                info.Stream = new byte[size];
                position += 2;

                //Mehr Daten nicht möglich
                if (Stream.Length < size + position)
                    continue;

                Array.Copy(Stream, position, info.Stream, 0, size);
                position += size - 2;
                info.ExtractBinary();
                ExtendedInformations.Add(info);
            }
        }
        #endregion

    }
}
