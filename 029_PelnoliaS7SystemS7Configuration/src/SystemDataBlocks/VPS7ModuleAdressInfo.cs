/*
 * Converts one S7 module address record between a byte array and typed fields, and builds such
 * records from bus components or on-board elements. ExtractStream parses a record at a given
 * offset into the fields. The CreateStream overloads write a 10- or 12-byte record from the
 * fields, a bus component, or an element plus its CPU. All writing goes through the shared
 * ByteHelper.Instance, whose Integer0 must be loaded just before its Byte1 and Byte0 are read.
 * ToExtendedString renders the parsed fields as one German-labelled line.
 */
using System;
using System.Text;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Record layout used by both ExtractStream and CreateStream: offsets 0-1 logical address, 2
    /// process alarm OB, 3 rack, 4 slot width and slot number sharing one byte, 5 reserved, 6 byte
    /// length, 7 module type, 8-9 type code, and an optional 10-11 child slot.
    /// </summary>
    public class VPS7ModuleAdressInfo
    {
        #region Fields

        /// <summary>
        /// Set only by the three-argument constructor; when false, ExtractStream never reads the
        /// child slot and ToExtendedString omits it.
        /// </summary>
        private readonly bool _withChildSlot;
        private byte _byteLenght;
        private ushort _childSlotNumber;
        private int _logAdress;
        /// <summary>
        /// These initial values stay in place when the default constructor is used or when
        /// ExtractStream rejects its input.
        /// </summary>
        private byte _moduleType = 1;
        private byte _processAlarmOb = 40;
        private byte _rackNumber = 1;
        private byte _reservedByte;
        private byte _slotNumber = 2;
        private byte _slotWidht = 1;
        private ushort _typeCode;

        #endregion

        #region Static defintions

        /// <summary>
        /// A shared, default-initialised object; any caller that changes its fields changes them
        /// for every other user of Instance.
        /// </summary>
        public static VPS7ModuleAdressInfo Instance = new VPS7ModuleAdressInfo();

        #endregion

        #region Properties

        public ushort ChildSlotNumber
        {
            get { return _childSlotNumber; }
            set { _childSlotNumber = value; }
        }

        public ushort TypeCode
        {
            get { return _typeCode; }
            set { _typeCode = value; }
        }

        public byte ModuleType
        {
            get { return _moduleType; }
            set { _moduleType = value; }
        }

        public byte ByteLenght
        {
            get { return _byteLenght; }
            set { _byteLenght = value; }
        }

        public byte ReservedByte
        {
            get { return _reservedByte; }
            set { _reservedByte = value; }
        }

        public byte SlotNumber
        {
            get { return _slotNumber; }
            set { _slotNumber = value; }
        }

        public byte SlotWidht
        {
            get { return _slotWidht; }
            set { _slotWidht = value; }
        }

        public byte RackNumber
        {
            get { return _rackNumber; }
            set { _rackNumber = value; }
        }

        public byte ProcessAlarmOb
        {
            get { return _processAlarmOb; }
            set { _processAlarmOb = value; }
        }

        public int LogicalAdress
        {
            get { return _logAdress; }
            set { _logAdress = value; }
        }

        #endregion

        #region Constructors and Destructor

        public VPS7ModuleAdressInfo()
        {
        }

        /// <summary>
        /// The bool result of ExtractStream is discarded, so a rejected stream leaves the default
        /// field values rather than raising an error.
        /// </summary>
        public VPS7ModuleAdressInfo(byte[] stream, int startIndex)
        {
            ExtractStream(stream, startIndex);
        }

        public VPS7ModuleAdressInfo(byte[] stream, int startIndex, bool withChildSlot)
        {
            _withChildSlot = withChildSlot;
            ExtractStream(stream, startIndex);
        }

        #endregion

        #region Methods

        #region Binary Data Extraction and Creation

        /// <summary>
        /// Returns false and changes no field when startIndex is outside 0..16383 or fewer than 10
        /// bytes follow it; otherwise it reads the fields in layout order by advancing x once per
        /// byte.
        /// </summary>
        public bool ExtractStream(byte[] stream, int startIndex)
        {
            if (startIndex > 16383)
                return false;

            if (startIndex < 0)
                return false;

            // A record needs at least 10 bytes from startIndex; the child slot is read only when
            // at least 12 bytes remain, otherwise it keeps its previous value.
            if ((stream == null) || (stream.Length < 10 + startIndex))
                return false;

            if (startIndex < 0)
                return false;

            if (startIndex > stream.Length)
                return false;

            var x = startIndex;

            // Offsets 0 and 1 hold the address; x is pre-incremented, so after this line x points
            // at offset 1.
            _logAdress = ByteHelper.Instance.MakeUShortRev(stream[x], stream[++x]);
            _processAlarmOb = stream[++x];
            _rackNumber = (byte) BitHelper.GetBits(stream[++x], 0, 5);
            // Byte 4 is split into slot width and slot number, so both fields come from the same
            // byte.
            var b = stream[++x];
            _slotWidht = (byte) BitHelper.GetBits(b, 5, 2);
            SlotNumber = (byte) BitHelper.GetBits(b, 0, 5);
            // The reserved byte at offset 5 is kept here, although CreateStream always writes zero
            // at that position.
            _reservedByte = stream[++x];
            _byteLenght = stream[++x];
            _moduleType = stream[++x];
            _typeCode = ByteHelper.Instance.MakeUShortRev(stream[++x], stream[++x]);

            if (_withChildSlot)
                if ((stream.Length >= 12 + startIndex) && (x <= stream.Length + 2))
                    _childSlotNumber = ByteHelper.Instance.MakeUShortRev(stream[++x], stream[++x]);

            return true;
        }

        /// <summary>
        /// Works only from the current fields; with withChildSlot the array grows from 10 to 12
        /// bytes and the child slot fills offsets 10-11.
        /// </summary>
        public byte[] CreateStream(bool withChildSlot = false)
        {
            var rst = new byte[10];

            if (withChildSlot)
                rst = new byte[12];

            var x = -1;

            // ByteHelper.Instance is shared state, so each load of Integer0 is followed straight
            // away by reading Byte1 and then Byte0; interleaving another use of the helper would
            // mix up the bytes.
            ByteHelper.Instance.Integer0 = _logAdress;
            rst[++x] = ByteHelper.Instance.Byte1;
            rst[++x] = ByteHelper.Instance.Byte0;
            rst[++x] = _processAlarmOb;

            // A flag at bit 5 is set on top of the rack field on every write, regardless of what
            // ExtractStream read.
            var b = BitHelper.SetBits(_rackNumber, 0, 5, 0);
            b = BitHelper.SetBit(b, 5, true);
            rst[++x] = b;

            b = 0;
            b = BitHelper.SetBits(_slotWidht, 5, 2, b);
            b = BitHelper.SetBits(_slotNumber, 0, 5, b);
            rst[++x] = b;
            // Skips offset 5, leaving the reserved byte at its array default of zero.
            x++;

            rst[++x] = _byteLenght;
            rst[++x] = _moduleType;
            ByteHelper.Instance.Integer0 = _typeCode;
            rst[++x] = ByteHelper.Instance.Byte1;
            rst[++x] = ByteHelper.Instance.Byte0;

            if (withChildSlot)
            {
                ByteHelper.Instance.Integer0 = _childSlotNumber;
                rst[++x] = ByteHelper.Instance.Byte1;
                rst[++x] = ByteHelper.Instance.Byte0;
            }

            return rst;
        }

        /// <summary>
        /// Returns 10 zero bytes for a null component; otherwise it also overwrites this instance's
        /// _moduleType, _byteLenght and _processAlarmOb as a side effect.
        /// </summary>
        public byte[] CreateStream(VPBusComponent cmp, int inoutType)
        {
            var rst = new byte[10];

            if (cmp == null)
                return rst;

            var x = -1;

            ByteHelper.Instance.Integer0 = 0;
            _moduleType = 1;
            _byteLenght = 0;

            //InOutType: EAS7InOutType -> 1= Out; 2 = In

            _processAlarmOb = (byte) cmp.AlarmingOb;

            // The address and byte length come from the input or output side depending on the
            // component type and inoutType; inoutType 1 also sets bit 7 of the module type,
            // turning the default 1 into 0x81.
            switch (cmp.BusComponentType)
            {
                case EVPBusComponentType.Analog:
                    // For an analog output that is a VPComponentCp, the input address and input
                    // size are used even though the output flag is set.
                    if (inoutType == 1)
                    {
                        _moduleType = BitHelper.SetBit(_moduleType, 7, true);
                        if (cmp is VPComponentCp)
                        {
                            ByteHelper.Instance.Integer0 = cmp.InputStartAddress;
                            _byteLenght = (byte) cmp.ByteSizeInput;
                        }
                        else
                        {
                            ByteHelper.Instance.Integer0 = cmp.OutputStartAddress;
                            _byteLenght = (byte) cmp.ByteSizeOutput;
                        }
                    }
                    else
                    {
                        ByteHelper.Instance.Integer0 = cmp.InputStartAddress;
                        _byteLenght = (byte) cmp.ByteSizeInput;
                    }
                    break;
                case EVPBusComponentType.Digital:
                case EVPBusComponentType.DigitalInputStandard:
                    // Digital types always use the output start address; the byte length is only
                    // filled in when inoutType is 1 and otherwise stays at 0.
                    if (inoutType == 1)
                    {
                        _moduleType = BitHelper.SetBit(_moduleType, 7, true);
                        _byteLenght = (byte) cmp.ByteSizeOutput;
                    }
                    ByteHelper.Instance.Integer0 = cmp.OutputStartAddress;
                    break;
                case EVPBusComponentType.DigitalInputFast:
                case EVPBusComponentType.DigitalInputSafe:

                    if (inoutType == 1)
                    {
                        _moduleType = BitHelper.SetBit(_moduleType, 7, true);
                        ByteHelper.Instance.Integer0 = cmp.OutputStartAddress;
                        _byteLenght = (byte) cmp.ByteSizeOutput;
                    }
                    else
                    {
                        ByteHelper.Instance.Integer0 = cmp.InputStartAddress;
                        _byteLenght = (byte) cmp.ByteSizeInput;
                    }

                    break;
                default:
                    ByteHelper.Instance.Integer0 = cmp.InputStartAddress;
                    _byteLenght = (byte) cmp.ByteSizeInput;
                    break;
            }

            rst[++x] = ByteHelper.Instance.Byte1;
            rst[++x] = ByteHelper.Instance.Byte0;

            rst[++x] = _processAlarmOb;
            // Rack 100 is written as rack 0.
            var rackNr = cmp.RackNumber;
            if (rackNr == 100)
                rackNr = 0;

            var b = BitHelper.SetBits((byte) rackNr, 0, 5, 0);
            b = BitHelper.SetBit(b, 5, true);

            rst[++x] = b;

            // Slot numbers above 100 are reduced by 100 and 0 becomes 2, so 103 is written as 3
            // and 0 as 2.
            var num = cmp.SlotNumber;
            if (num > 100)
                num -= 100;

            if (num == 0)
                num = 2;

            b = 0;
            b = BitHelper.SetBits(_slotWidht, 5, 2, b);

            b = BitHelper.SetBits((byte) num, 0, 5, b);
            rst[++x] = b;
            x++;

            rst[++x] = _byteLenght;
            rst[++x] = _moduleType;
            // The type code comes from the component, not from the _typeCode field.
            ByteHelper.Instance.Integer0 = cmp.S7TypeCode;
            rst[++x] = ByteHelper.Instance.Byte1;
            rst[++x] = ByteHelper.Instance.Byte0;
            return rst;
        }

        /// <summary>
        /// Always returns a 12-byte record, with the child slot included; it is all zeros when
        /// either argument is null.
        /// </summary>
        public byte[] CreateStream(IVPElement element, VPComponentCpu cpuComponent, bool output = false)
        {
            var rst = new byte[12];

            if ((cpuComponent == null) || (element == null))
                return rst;

            var x = -1;

            var logAdress = 0;
            var bytesize = 0;
            byte modType = 0;
            var typecode = 0;
            var childSlotNr = 0;

            // If the element is neither a VPElementCp nor a VPElementOnBoardIO, the address, size,
            // module type, type code and child slot all stay 0.
            var onboardElement = element as VPElementCp;

            if (onboardElement != null)
            {
                logAdress = onboardElement.OnBoardValues.VBusInputAdress;
                bytesize = onboardElement.OnBoardValues.VBusByteSize;
                modType = (byte) onboardElement.OnBoardValues.ModulType;
                typecode = onboardElement.OnBoardValues.S7TypeCode;
                childSlotNr = onboardElement.OnBoardValues.VBusChildSlot;
            }

            var ioElement = element as VPElementOnBoardIO;
            if (ioElement != null)
            {
                typecode = ioElement.VBusTypeCode;
                childSlotNr = ioElement.ChildSlot;
                // Child slots above 20 are reduced by 20, so 23 is written as 3.
                if (childSlotNr > 20)
                    childSlotNr -= 20;

                if (output)
                {
                    logAdress = ioElement.OutputStartAdress;
                    bytesize = ioElement.ByteSizeOutput;
                    modType = BitHelper.SetBit(modType, 7, true);
                }
                else
                {
                    logAdress = ioElement.InputStartAdress;
                    bytesize = ioElement.ByteSizeInput;
                }
            }

            ByteHelper.Instance.Integer0 = logAdress;
            // The instance field is cleared, but the record receives the local modType, which is 0
            // or has only bit 7 set.
            _moduleType = 0;
            rst[++x] = ByteHelper.Instance.Byte1;
            rst[++x] = ByteHelper.Instance.Byte0;
            // The alarm OB and the slot width come from this instance's fields (40 and 1 by
            // default); the rack and slot come from the CPU component.
            rst[++x] = _processAlarmOb;

            var b = BitHelper.SetBits((byte) cpuComponent.RackNumber, 0, 5, 0);
            b = BitHelper.SetBit(b, 5, true);

            rst[++x] = b;

            b = 0;
            b = BitHelper.SetBits(_slotWidht, 5, 2, b);

            // A CPU slot of 0 is written as slot 2.
            var num = cpuComponent.SlotNumber;
            if (num == 0)
                num = 2;

            b = BitHelper.SetBits((byte) num, 0, 5, b);
            rst[++x] = b;
            x++;

            rst[++x] = (byte) bytesize;
            rst[++x] = modType;
            ByteHelper.Instance.Integer0 = typecode;
            rst[++x] = ByteHelper.Instance.Byte1;
            rst[++x] = ByteHelper.Instance.Byte0;

            ByteHelper.Instance.Integer0 = childSlotNr;
            rst[++x] = ByteHelper.Instance.Byte1;
            rst[++x] = ByteHelper.Instance.Byte0;

            return rst;
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Produces a single line with no line breaks; the child slot appears only for instances
        /// built with withChildSlot.
        /// </summary>
        public string ToExtendedString()
        {
            var sb = new StringBuilder();


            sb.AppendFormat("Racknummer: {0}", _rackNumber);
            sb.AppendFormat("  Slotbreite: {0}", _slotWidht);
            sb.AppendFormat("  Slot: {0:00}", _slotNumber);
            sb.AppendFormat("  ProzessAlarm OB: OB {0:00}", _processAlarmOb);
            sb.AppendFormat("  Log. Adresse: 0x{0:X4}", _logAdress);

            if (_withChildSlot)
                sb.AppendFormat("  Child Slot: {0}", _childSlotNumber);

            sb.AppendFormat("  Größe: {0:00} Bytes", _byteLenght);
            // X8 pads to eight hex digits, so a module type of 0x81 is shown as 0x00000081.
            sb.AppendFormat("  Modultyp: 0x{0:X8}", _moduleType);
            sb.AppendFormat("  S7 Typcode: 0x{0:X8}", _typeCode);

            return sb.ToString();
        }

        #endregion

        #endregion
    }
}
