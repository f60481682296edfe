using System.Collections.ObjectModel;
using System;
using System.IO;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// One 48-byte partner area cut out of a multi section. It keeps the raw bytes only and
    /// interprets none of them.
    /// </summary>
    internal class VPS7150SubSection : VPS7SystemDataSubBlock
    {
        /// <summary>
        /// VPS7150Section.ExtractBinary cuts partner areas with a literal 48 rather than this
        /// constant, so change both together.
        /// </summary>
        public const int SizeSubSection = 48;

        #region properties

        public byte[] Stream
        {
            get { return Binary.Bytes; }
        }


        #endregion

        #region public methods

        internal void ExtractBinary(byte[] stream)
        {
            // A fresh VPBinary on each call means a second call replaces the bytes instead of
            // appending to them.
            Binary = new VPBinary();
            Binary.AppendBytes(stream);
        }

        public string ToExtendedString()
        {
            string txt = Environment.NewLine;
            txt += string.Format("Subsection SDB 150 - {0} Bytes", Stream.Length);
            txt += Environment.NewLine;
            txt += "Parameter: ";
            txt += Environment.NewLine;
            txt += VPBaseInformationSdb.CreateStreamString(Stream,false);
            txt += Environment.NewLine;

            return txt;
        }

        #endregion

    }

    /// <summary>
    /// Diese Klasse beschreibt die Bytestruktur vom SDB 150 
    /// dabei gibt der Offset der Daten die Position der Blockstruktur im Bereich zwischen 15 und 16 Bytes
    /// an. So sind die Fernaddressparameter immer an der selben Stelle zu finden
    /// Static Structure 150 (Tcp)
    /// byte	word	parameter
    ///	00		H'0036'		Anzahl der Byte die im nächsten Datenfeld von Offset 2 bis 55 sein dürfen(54-Pos)
    ///	02		H'0002'		unused
    ///	04		H'0005'		Version Number
    ///	06		H'38C0'		contained protocols
    ///	08		H'8000'		Signalabhängiges SignalHandling(not supported yet)
    ///	10		H'000C'		Start configuration data(12)
    ///	16		H'8000'		Offset of CPARB - data(version1)
    ///	20		H'1340'		Datalength for each partner(19)
    ///	24		H'8000'		Offset für Partnerdefinitionsblock1(nicht benutzt)
    ///	28		H'0000'		Platz 28(PLatzHalter)
    ///	32		H'8000'		Offset für Partnerdefinitionsblock2(nicht benutzt)
    ///	34		H'0060'		Platz 34(PLatzHalter)
    ///	36		H'8000'		Offset für Partnerdefinitionsblock3(nicht benutzt)
    ///	38		H'0080'		Platz 38(PLatzHalter)
    ///	40		H'8010'		Offset für Partnerdefinitionsblock4(nicht benutzt)
    ///	42		H'0000'		Platz 42(PLatzHalter)
    ///	44		H'0000'		Platz 44(PLatzHalter)
    ///	46		H'0000'		Platz 46(PLatzHalter)
    ///	48		H'0000'		Platz 48(PLatzHalter)
    ///	50		H'0000'		Platz 50(PLatzHalter)
    ///	52		H'0000'		Platz 52(PLatzHalter)
    /// </summary>
    internal class VPS7150Header : VPS7SystemDataSubBlock
    {
        public const int HeaderSize = 16;

        #region properties

        public short OffsetFirstSection {get;set;}
        public short OffsetSecondSection {get;set;}
        public byte[] Stream
        {
            get { return Binary.Bytes; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The header is kept whole, and only the words at bytes 8-9 and 12-13 are decoded. With
        /// fewer than 14 bytes the raw bytes are still stored, but both offsets keep their earlier
        /// values, which are 0 on a new object.
        /// </summary>
        internal void ExtractBinary(byte[] headerBlock)
        {
            Binary = new VPBinary();
            Binary.AppendBytes(headerBlock);

            if (Stream == null || Stream.Length < 14)
            {
                return;
            }

            int position = 8;
            // Arguments are evaluated left to right, so this reads bytes 8 and 9 and leaves
            // position at 9. The += 2 below moves it to 11, and the next line's two pre-increments
            // then read bytes 12 and 13.
            OffsetFirstSection = ByteHelper.Instance.MakeShortRev(Stream[position], Stream[position += 1]);
            position += 2;
            OffsetSecondSection = ByteHelper.Instance.MakeShortRev(Stream[position += 1], Stream[position += 1]);
        }

        public string ToExtendedString()
        {
            string txt = Environment.NewLine;
            txt += "Header SDB 150: " + Environment.NewLine;
            txt += string.Format("OffsetFirstSection: {0}", OffsetFirstSection);
            txt += Environment.NewLine;
            txt += string.Format("OffsetSecondSection: {0}", OffsetSecondSection);
            txt += Environment.NewLine;
            txt += "Stream: ";
            txt += Environment.NewLine;
            txt += VPBaseInformationSdb.CreateStreamString(Stream,false);

            return txt;
        }

        #endregion
    }

    /// <summary>
    /// Diese Klasse stellt den Bereich im SDB 150 dar, in dem die Daten der Bausteine liegen
    /// Sdb-Interface mit einem Länge von 24 Byte -> Vp150SdbPortSection -> Port(Aufteilung)
    /// Ein Vp150SdbPortSection repräsentiert einen Tcp-Port/ Interface
    /// 
    /// byte	word	parameter                       value
    ///	
    ///	00		H'0018'		Länge des Datenfeldes		24
    ///	02		H'0000'		Platz 02(nicht benutzt)
    ///	04		H'FF03'		erlaubte Protokolle	        FF03h
    ///	06		H'0000'		Platz 06(nicht benutzt)
    ///	08		H'0000'		Platz 08(nicht benutzt)
    ///	10		H'0000'		Platz 10(nicht benutzt)
    ///	12		H'FF03'		Platz 12(nicht benutzt)
    ///	14		H'C000'		erlaubte Protokolle         C000h
    ///	16		H'0320'		Platz 18(nicht benutzt)
    ///	18		H'0000'		Platz 18(nicht benutzt)
    ///	20		H'0000'		Platz 20(nicht benutzt)
    ///	20		H'0000'		Platz 22(nicht benutzt)
    ///	                    
    ///	                    
    ///	00		H'018'		Für Mehrpartnerapplikation höhere Anzahl an Bytes und Blöcke
    ///                     Ein 150 Baustein mit einer Länge von 242 Bytes enthält einen 38 Byte Bereich
    ///                     mit 5 48 Byte Partnerbereichen
    ///	02		H'0000'		immer 0
    ///	04		H'0002'		
    ///	06		H'0005'		
    ///	08		H'38C0'		
    ///	10		H'8624'		|
    ///	12		H'000C'		| - generierte 48 Bytes (höchstwert. Datenbit gesatzt)
    ///	14		H'0000'		| - generierte 48 Bytes, 12 Bytes Daten
    ///	16		H'8030'		|
    ///	18		H'0080'		Platz 18(nicht benutzt)
    ///	20		H'8060'		|
    ///	20		H'0000'		Platz 22(nicht benutzt)
    ///	22		H'8150'		|
    ///	24		H'0000'		|
    ///	26		H'8144'		|
    ///	28		H'0080'		|
    /// </summary>
    internal class VPS7150Section : VPS7SystemDataSubBlock
    {

        #region const data

        public const int SizeSingleSection = 24;
        public const int SizeMultiSection = 242;
        public const int SizeMultiSectionHeader = 38;

        #endregion

        #region properties

        public byte[] Stream
        {
            get { return Binary.Bytes; }
        }

        public EVPVp150SectionTypes SectionType { get; set; }


        public byte[] ParameterStream { get; set; }

        public byte[] MultiSectionHeader { get; set; }

        /// <summary>
        /// Exactly SizeMultiSectionHeader bytes, 38. readonly fixes only the reference, so writing
        /// into this array changes it for every user.
        /// </summary>
        public static readonly byte[] ConstMultiSectionHeader = new byte[] { 
                                0x00, 0xF2, 0x00, 0x02, 
                                0x00, 0x05, 0x38, 0xC0, 
                                0x80, 0x24, 0x00, 0x0C,
                                0x00, 0x00, 0x80, 0x30,
                                0x80, 0x30, 0x00, 0x00,
                                0x80, 0x60, 0x81, 0x30,
                                0x00, 0x00, 0x80, 0x90,
                                0x82, 0x30, 0x00, 0x00,
                                0x80, 0xC0, 0x83, 0x30,
                                0x00, 0x00 };

        public Collection<VPS7150SubSection> SubSections { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Splits on the leading length word. A stream under 2 bytes counts as Single with an empty
        /// ParameterStream, so ToExtendedString still has something to print. MultiSectionHeader
        /// and SubSections are set only for Multi, and ParameterStream only for Single.
        /// </summary>
        internal void ExtractBinary(byte[] stream)
        {
            Binary = new VPBinary();
            Binary.AppendBytes(stream);

            int position = 0;
            if (Stream == null || Stream.Length < 2)
            {
                SectionType = EVPVp150SectionTypes.Single;
                ParameterStream = new byte[0];
                return;
            }

            short sectionSize = ByteHelper.Instance.MakeShortRev(Stream[position], Stream[position += 1]);
            // Only the exact value 24 marks a single section. Any other value, including 0 or a
            // negative one, is taken as Multi.
            if (sectionSize == SizeSingleSection)
            {
                SectionType = EVPVp150SectionTypes.Single;
            }
            else
            {
                SectionType = EVPVp150SectionTypes.Multi;
            }

            if (SectionType == EVPVp150SectionTypes.Single)
            {
                // The length word counts itself, hence the 2 subtracted. Example: a full 24-byte
                // section gives 22 parameter bytes from offset 2, while a stream of only 10 bytes
                // gives 8.
                ParameterStream = new byte[Math.Min(sectionSize - 2, Stream.Length - 2)];
                Array.Copy(Stream, 2, ParameterStream, 0, ParameterStream.Length);
                return;
            }

            // The header copy is shortened to what is present, so a multi stream under 38 bytes
            // yields a short header and an empty SubSections list.
            MultiSectionHeader = new byte[Math.Min(SizeMultiSectionHeader, Stream.Length)];
            Array.Copy(Stream, 0, MultiSectionHeader, 0, MultiSectionHeader.Length);

            SubSections = new Collection<VPS7150SubSection>();

            if (Stream.Length < SizeMultiSectionHeader)
            {
                return;
            }

            // The count comes from the real stream length, not from the length word, and leftover
            // bytes under 48 are dropped. Example: 242 bytes give (242 - 38) / 48 = 4 partner
            // areas with 12 bytes unused; 278 bytes give 5.
            int subSectionPartner = (Stream.Length - SizeMultiSectionHeader)/48;
            position = SizeMultiSectionHeader;

            for (int i = 0; i < subSectionPartner; i++)
            {
                byte[] subSection = new byte[48];
                Array.Copy(Stream, position, subSection, 0, subSection.Length);
                var partner = new VPS7150SubSection();
                partner.ExtractBinary(subSection);
                SubSections.Add(partner);
                position += 48;
            }
        }

        /// <summary>
        /// Call ExtractBinary first. Before it, SectionType is Single by default and
        /// ParameterStream is null.
        /// </summary>
        public string ToExtendedString()
        {
            string txt = Environment.NewLine;
            txt += string.Format("Section SDB 150 - Typ: {0}", SectionType);
            txt += Environment.NewLine;

            if (SectionType == EVPVp150SectionTypes.Single)
            {
                txt += string.Format("Parameter {0} Bytes:", ParameterStream.Length);
                txt += Environment.NewLine;
                txt += VPBaseInformationSdb.CreateStreamString(ParameterStream,false);
                txt += Environment.NewLine;
            }
            else
            {
                txt += "Header: ";
                txt += Environment.NewLine;
                txt += VPBaseInformationSdb.CreateStreamString(MultiSectionHeader,false);
                txt += Environment.NewLine;

                foreach (VPS7150SubSection s in SubSections)
                {
                    txt += s.ToExtendedString();
                }
            }

            return txt;
        }
        #endregion

        #region internal types

        /// <summary>
        /// Singel oder Multi-Mode
        /// </summary>
        public enum EVPVp150SectionTypes
        {
            /// <summary>
            /// Single is the first member, value 0, and therefore the default of SectionType.
            /// </summary>
            Single,
            Multi
        }

        #endregion
    }

}
