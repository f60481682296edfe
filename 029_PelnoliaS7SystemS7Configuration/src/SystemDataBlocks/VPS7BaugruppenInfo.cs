using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Pelnolia.VPSystem.VPFunctions;
using System.IO;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Baugruppen Informationen
    /// </summary>
    public class VPS7BaugruppenInfos : Collection<VPS7BaugruppenInfo>
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public VPS7BaugruppenInfos()
        {
        }
    }
    /// <summary>
    /// Diese Klasse dient zur Darstellung und Verwaltung der Baugruppen Informationen
    /// ein Baustein dieser Klasse besteht aus einer 12 Byte Länge
    /// </summary>
    public class VPS7BaugruppenInfo
    {
        /// <summary>
        /// Länge eines Baustein
        /// </summary>
        const int Bytesize = 12;

        #region local properties

        /// <summary>
        /// Größenkennung der Baugruppe (VBus Size)
        /// </summary>
        private UInt16 _sizeIdentifier;

        /// <summary>
        /// Declared UInt32, but ExtractStream fills it from a single byte.
        /// </summary>
        private UInt32 _rackInfo;
        /// <summary>
        /// Der Steckplatz in der Rack; wird aus dem einzelnem Elementen in der larger PG
        /// gelesen, wenn diese eine Slot:Rack Information haben.
        /// </summary>
        private Byte _slotNumber;

        /// <summary>
        /// Der Unterschnitselement des Steckplatzes
        /// </summary>
        private byte _childSlotNumber;

        /// <summary>
        /// Element VBus TypeCode
        /// </summary>
        
        private UInt32 _moduleTypeCode;
        #endregion

        #region properties


        /// <summary>
        /// Element VBus TypeCode
        /// </summary>
        public UInt32 ModuleTypeCode
        {
            get { return _moduleTypeCode; }
            set { _moduleTypeCode = value; }
        }

        /// <summary>
        /// Element child Slot
        /// </summary>
        public byte ChildSlotNumber
        {
            get { return _childSlotNumber; }
            set { _childSlotNumber = value; }
        }

        /// <summary>
        /// Der Steckplatz in der Rack; wird aus dem einzelnem Elementen in der larger PG
        /// gelesen, wenn diese eine Slot:Rack Information haben.
        /// </summary>
        public byte SlotNumber
        {
            get { return _slotNumber; }
            set { _slotNumber = value; }
        }

        public UInt32 RackInfo
        {
            get { return _rackInfo; }
            set { _rackInfo = value; }
        }

        /// <summary>
        /// Element VBus Size
        /// </summary>
        public UInt16 SizeIdentifier
        {
            get { return _sizeIdentifier; }
            set { _sizeIdentifier = value; }
        }

        /// <summary>
        /// Der Bereich, in dem die Daten zu verwerten sind
        /// </summary>
        public UInt32 ParseSize { get; set; }
        #endregion

        /// <summary>
        /// Zusatzinformationen
        /// </summary>
        internal VPS7ExtendedComponentInformation ExtendedComponentInformation { get; set; }

        #region Constructor

        /// <summary>
        /// Bausteinlänge des Konstruktors von 12 Bytes
        /// </summary>
        public VPS7BaugruppenInfo()
        {
            // ParseSize starts at 12, and only an extended part read by ExtractStream raises it.
            ParseSize = Bytesize;
        }

        /// <summary>
        /// Der Konstruktor für diese Klasse
        /// </summary>
        /// <param name="stream"> der Zeiger welcher denen den ByteStream enthält. </param>
        /// <param name="startIndex"> Die Indexposition, wo die Daten anfangen zu lesen </param>
        public VPS7BaugruppenInfo(Byte[] stream, int startIndex)
        {
            ParseSize = Bytesize;
            ExtractStream(stream, startIndex);
        }

        /// <summary>
        /// This is one shared instance. ExtractStream on it overwrites fields every user sees, and
        /// CreateStream(VPBusComponent) takes its child slot from it.
        /// </summary>
        static public VPS7BaugruppenInfo Instance = new VPS7BaugruppenInfo();
        #endregion

        #region helper methods

        /// <summary>
        /// Diese Methode nimmt einen ByteStream entgegen und füllt die entsprechenden Daten
        /// in ihre Bezeichner auf.
        /// </summary>
        /// <param name="stream"> der Byte-Strom, der Informationen enthält</param>
        /// <param name="startIndex"> der Startposition im Strom</param>
        /// <returns> wenn das Extrahieren der 12 Bytes erfolgreich war.</returns>
        public bool ExtractStream(Byte[] stream, int startIndex)
        {
            // startIndex must lie in 0..0x3FFF (16383), and the stream must hold at least
            // startIndex + 13 bytes. Otherwise false is returned and no field changes.
            if (startIndex > 0x3FFF)
            {
                return false;
            }

            if (startIndex < 0)
            {
                return false;
            }

            if (stream == null || stream.Length < Bytesize + startIndex + 1)
            {
                return false;
            }

            if (startIndex < 0 || startIndex > stream.Length)
            {
                return false;
            }

            // The byte at startIndex itself is not read. Offsets here are one above those
            // CreateStream writes: its byte k is read from startIndex + 1 + k. Example with
            // startIndex 0: size identifier from bytes 1-2, rack from 6, slot from 7, child slot
            // from 8, type code from 9-12.
            _sizeIdentifier = ByteHelper.Instance.MakeUShortRev(stream[startIndex + 1],
                                                                           stream[startIndex + 2]);
            _rackInfo = stream[startIndex + 6];
            _slotNumber = stream[startIndex + 7];
            _childSlotNumber = stream[startIndex + 8];
            _moduleTypeCode = ByteHelper.Instance.MakeUInt32(stream[startIndex + 9],
                                                                                   stream[startIndex + 10],
                                                                                   stream[startIndex + 11],
                                                                                   stream[startIndex + Bytesize]);
            // Replaced on every call, so a record without extended data keeps an object whose
            // Stream and ExtendedInformations stay null.
            ExtendedComponentInformation = new VPS7ExtendedComponentInformation();
            if (stream.Length > startIndex + 13)
            {
                try
                {
                    // A byte equal to 12 right after the record means no extended part follows,
                    // and ParseSize then stays 12.
                    if (stream[startIndex + 13] != Bytesize)
                    {
                        int position = startIndex + 13;
                        if (stream.Length > position + 4)
                        {
                            // The size is read from startIndex + 13 to startIndex + 16, leaving
                            // position at startIndex + 16, so the data copy starts at startIndex +
                            // 17.
                            uint size = ByteHelper.Instance.MakeUInt32Rev(stream[position], 
                                                                          stream[position += 1],
                                                                          stream[position += 1],
                                                                          stream[position += 1]);
                            // ParseSize and ByteSize are set before the range check, so they keep
                            // the read size even when nothing is copied.
                            ParseSize = Bytesize + size;
                            ExtendedComponentInformation.ByteSize = size;
                            if(size > 0 && size < 65535)
                            {
                                // The four size bytes count towards the size. Example: a size of
                                // 20 gives ParseSize 32 and copies 16 bytes.
                                size = size - 4;
                                ExtendedComponentInformation.Stream = new byte[size];
                                Array.Copy(stream, position + 1, ExtendedComponentInformation.Stream, 0, size);
                                ExtendedComponentInformation.ExtractBinary();
                            }
                        }
                    }
                }
                catch (System.Exception exc)
                {
                    // Any exception in the extended part is only logged. The method still returns
                    // true, with the fixed fields and ParseSize already set.
                    VPLoggingFunctions.Error(this, exc.Message);
                }
            }
            return true;
        }

        
        /// <summary>
        /// Diese Methode liefert einen Strom
        /// </summary>
        public Byte[] CreateStream(VPBusComponent cmp)
        {
            // Bytes 2 to 4 are always zero in every CreateStream overload. A null component yields
            // twelve zero bytes.
            Byte[] stream = new byte[Bytesize];

            if (cmp == null)
            {
                return stream;
            }

            // Byte0..Byte3 read back the value just stored in Integer0, so keep each assignment
            // directly before its reads. The size identifier is written Byte1 first, and the type
            // code Byte0 first.
            ByteHelper.Instance.Integer0 = cmp.VBusSizeIdentifier;
            stream[0] = ByteHelper.Instance.Byte1;
            stream[1] = ByteHelper.Instance.Byte0;
            stream[5] = (byte)cmp.RackNumber;
            stream[6] = (byte)cmp.SlotNumber;
            // The child slot comes from this instance, not from the component, so it must be set
            // on the instance beforehand.
            stream[7] = this._childSlotNumber;
            ByteHelper.Instance.Integer0 = cmp.VBusTypeCode;
            stream[8] = ByteHelper.Instance.Byte0;
            stream[9] = ByteHelper.Instance.Byte1;
            stream[10] = ByteHelper.Instance.Byte2;
            stream[11] = ByteHelper.Instance.Byte3;

            return stream;
        }
        // es geht eine Ebene weiter
        public byte[] CreateStream(IVPElementCp onBoardElement, VPComponentCpu cpuComponent)
        {
            Byte[] stream = new byte[Bytesize];

            if (onBoardElement == null || cpuComponent == null)
            {
                return stream;
            }

            // A fixed size identifier 0xC53 is used instead of a component value. Rack and slot
            // come from the CPU, while child slot and type code come from the onboard element. If
            // either argument is null, twelve zero bytes are returned.
            ByteHelper.Instance.Integer0 = 0xC53;
            stream[0] = ByteHelper.Instance.Byte1;
            stream[1] = ByteHelper.Instance.Byte0;
            stream[5] = (byte)cpuComponent.RackNumber;
            stream[6] = (byte)cpuComponent.SlotNumber;
            stream[7] = (byte)onBoardElement.OnBoardValues.VBusChildSlot;
            ByteHelper.Instance.Integer0 = onBoardElement.OnBoardValues.VBusTypeCode;
            stream[8] = ByteHelper.Instance.Byte0;
            stream[9] = ByteHelper.Instance.Byte1;
            stream[10] = ByteHelper.Instance.Byte2;
            stream[11] = ByteHelper.Instance.Byte3;
            return stream;

        }

        public byte[] CreateStream(Int32 rackNo)
        {
            var stream = new Byte[Bytesize];
            // Racks 255 and above return twelve zero bytes. A negative rackNo is not rejected; the
            // byte cast keeps the low 8 bits, so -1 becomes 255.
            if (rackNo >= 255)
                return stream; 

            // Byte 0 takes the record length, 12.
            stream[0] = Bytesize;
            stream[1] = 82;
            stream[5] = (byte)rackNo;
            stream[8] = 158;
            stream[9] = 16;
            stream[10] = 20;
            stream[11] = 0;
            return stream;
        }

        /// <summary>
        /// Erstellt die Zeichenkete zur Anzeige der Klasseninhalte
        /// </summary>
        /// <returns></returns>
        public string ToExtendedString()
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendFormat("Rack: {0}",_rackInfo);
            stb.AppendFormat("  Slot: {0:00}", _slotNumber);
            stb.AppendFormat("  Child Slot: {0}", _childSlotNumber);
            // The 16-bit size identifier is printed with eight hex digits, so 0x0C53 shows as
            // 0x00000C53.
            stb.AppendFormat("  Größenkennung: 0x{0:X8}", _sizeIdentifier);
            stb.AppendFormat("  Typcode: 0x{0:X8}", _moduleTypeCode);
            // The extended part is printed only when at least one entry was parsed. Each entry
            // prints its parsed text when there is one, and its raw data always.
            if(ExtendedComponentInformation != null)
            {
                if(ExtendedComponentInformation.ExtendedInformations != null)
                {
                    if(ExtendedComponentInformation.ExtendedInformations.Count > 0)
                    {
                        stb.AppendLine();
                        stb.AppendLine("Extended Informations:");
                        stb.AppendFormat("Size: {0} Bytes, Anzahl InformationData: {1} ",
                                            ExtendedComponentInformation.ByteSize,
                                            ExtendedComponentInformation.ExtendedInformations.Count);
                        stb.AppendLine();

                        foreach (VPS7ExtendedInformationData item in ExtendedComponentInformation.ExtendedInformations)
                        {
                            if (item.InformationData != null)
                            {
                                stb.AppendLine(item.InformationData.ToExtendedString());
                            }
                           stb.AppendLine("Data:");
                           stb.AppendLine(VPBaseInformationSdb.CreateStreamString(item.Stream, false));
                        }
                    }

                }
            }
            return stb.ToString();

        }
        #endregion
    }
}
