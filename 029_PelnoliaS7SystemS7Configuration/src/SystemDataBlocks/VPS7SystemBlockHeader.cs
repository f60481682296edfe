/*
 * Extends the generic S7 block header with three length fields for a system data block, parsing
 * them from the raw stream and comparing them against another header. Which byte layout is read
 * depends on the Identifier that the base parse sets: one layout for the PELNOLIA header and
 * another for the Siemens system block. Compare adds messages and flags on the owning block for
 * size differences, and ToExtendedString formats a multi-line summary.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    using System;
    using Pelnolia.S7System.S7Block;
    using Pelnolia.VPSystem.VPFunctions;

    /// <summary>
    ///     Klasse für den Vipadata-Header (SDB94)
    /// </summary>
    public class VPS7SystemBlockHeader : S7BlockHeader
    {
        #region Konstanten

        /// <summary>
        ///     Startindex (bezogen auf Daten inkl. Version) des Datenheaders (oberhalb des ByteII)
        /// </summary>
        public const uint Startindex = 30;

        #endregion

        #region Constructors and Destructor

        public VPS7SystemBlockHeader()
        {
        }

        /// <summary>
        /// The base constructor receives the stream; whether it calls the override below cannot be
        /// seen from this class.
        /// </summary>
        public VPS7SystemBlockHeader(byte[] stream)
            : base(stream)
        {
        }

        #endregion

        #region Eigenschaften

        /// <summary>
        ///     Gesamte Länge aller Daten beschrieben in den Nutzdaten
        /// </summary>
        /// <remarks>
        ///     Hier sind die Daten beschrieben, welche nicht im verlustbehafteten Bereich liegen.
        /// </remarks>
        public ushort ByteLenghtComponentsData { get; set; }

        /// <summary>
        ///     Datenlänge des reservierten Bereichs (verlustbehaftet)
        /// </summary>
        public ushort ByteLenghtReserved { get; set; }

        /// <summary>
        ///     Datenlänge der Konfigurationsdaten beschrieben in den Nutzdaten
        /// </summary>
        public ushort ByteLenghtParameterData { get; set; }

        #endregion

        #region Methoden

        /// <summary>
        /// Runs the base parse first, because the branch chosen below depends on the Identifier it
        /// produces; the base result is returned unless the PELNOLIA length guard fails.
        /// </summary>
        public override bool ExtractBinaryStream(byte[] stream)
        {
            var rst = base.ExtractBinaryStream(stream);
            if (Identifier == HEADERIDENTIFIER)
                //PELNOLIA Blockheader
            {
                // The three length fields occupy offsets 30-35, so at least 37 bytes are required.
                if ((stream == null) || (stream.Length <= 36))
                    return false;

                // x is a uint because Startindex is; the reads consume offsets 30-31, 32-33 and
                // 34-35 in that order.
                uint x = Startindex;

                ByteLenghtComponentsData = ByteHelper.Instance.MakeUShortRev(stream[x], stream[++x]);
                ByteLenghtReserved = ByteHelper.Instance.MakeUShortRev(stream[++x], stream[++x]);
                ByteLenghtParameterData = ByteHelper.Instance.MakeUShortRev(stream[++x], stream[++x]);
            }
            else if (Identifier == HEADERIDENTIFIER_PLUS)
                // Siemens SystemDatablock
            {
                // The Siemens layout reads the parameter length at offsets 12-13 and the component
                // length at 20-21 using MakeUShort rather than MakeUShortRev, and it has no
                // reserved area.
                var x = 12;
                ByteLenghtParameterData = ByteHelper.Instance.MakeUShort(stream[x], stream[++x]);
                x = 20;
                ByteLenghtComponentsData = ByteHelper.Instance.MakeUShort(stream[x], stream[++x]);
                ByteLenghtReserved = 0;
            }

            return rst;
        }

        /// <summary>
        /// The return value is the base comparison alone; length differences found here only add
        /// messages and set flags on ownerBlock.
        /// </summary>
        public override bool Compare(S7BlockHeader header, S7Block ownerBlock)
        {
            //Bytelänge und Zeitstempel auch vergleichen
            var rst = base.Compare(header, ownerBlock);

            // This check comes after the base call, so the base method also receives a null header
            // or owner.
            if ((header == null) || (ownerBlock == null))
                return false;

            //eigentlichen Vipaheader vegleichen
            if (header is VPS7SystemBlockHeader)
            {
                var h = header as VPS7SystemBlockHeader;
                if (ByteLenghtParameterData != h.ByteLenghtParameterData)
                {
                    CompareMessageBuilder.AppendFormat(@"Parameter Daten unterschiedlich: {0} -- {1} {2}",
                        ByteLenghtParameterData, h.ByteLenghtParameterData, Environment.NewLine);
                    ownerBlock.SdbCompareInformation.IsParameterSizeDifferent = true;
                }

                if (ByteLenghtComponentsData != h.ByteLenghtComponentsData)
                {
                    CompareMessageBuilder.AppendFormat(@"Baugruppen Daten unterschiedlich: {0} -- {1} {2}",
                        ByteLenghtComponentsData, h.ByteLenghtComponentsData, Environment.NewLine);
                    ownerBlock.SdbCompareInformation.IsComponentInfoSizeDifferent = true;
                }

                // A reserved-length difference is only reported as a message; no flag is set on
                // the owner.
                if (ByteLenghtReserved != h.ByteLenghtReserved)
                {
                    CompareMessageBuilder.AppendFormat(@"ByteLenghtReserved unterschiedlich: {0} -- {1} {2}",
                        ByteLenghtReserved, h.ByteLenghtReserved, Environment.NewLine);
                }
            }
            return rst;
        }

        public override string ToExtendedString()
        {
            // Each of the four lines ends with Environment.NewLine, including the last one.
            return string.Format(@"SDB {0}, Bytelänge: {1}", BlockNumber, ByteLenght) + Environment.NewLine +
                   string.Format(@"Zeitstempel Header: {0}", HeaderTimeStamp.ToExtendedString()) + Environment.NewLine +
                   string.Format(@"Zeitstempel Inhalt: {0}", CodeTimeStamp.ToExtendedString()) + Environment.NewLine +
                   string.Format(@"Konfigurationsdaten: {0} Bytes, Baugruppendaten: {1} Bytes", ByteLenghtParameterData,
                       ByteLenghtComponentsData) + Environment.NewLine;
        }

        #endregion
    }
}
