using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Datatype.Composed;
using Pelnolia.S7System.S7Datatype.Elementar;
using Pelnolia.S7System.S7Datatype.Special;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.S7Datatype.Base
{
    public class S7DataTypeBaseDefinition
    {
        #region Enumerations

        /// <summary>
        /// Determines the type of a datatype
        /// </summary>
        public enum EVPS7DataTypes
        {
            // all following flags are used inside compiler, don't change right order!
            // new Datatypes must have the Flags NOT in this space!!!!!

            ANY = 0,
            BOOL,
            BYTE,
            WORD,
            DWORD,
            CHAR,
            INT,
            DINT,
            REAL,
            TIME_OF_DAY,
            DATE,
            TIME,
            S5TIME,
            DATE_AND_TIME,
            STRING,
            ARRAY_OF_TYPE, // unbuild ARRAY
            STRUCTURE,
            UDT,
            FB,
            SFB,
            VOID,
            VIEW, // S7Express:  specify this view dialog
            POINTER, // S7Express:  any pointer under declaration "any_pointer" => only Pointer
            TIMER, //check this one depending on S7 version (IsOldTimerCounter includes "S7_timer" & "S7_counter" )
            COUNTER, //check this one depending on S7 version(IsOldTimerCounter includes "S7_timer" & "S7_counter")
            BLOCK_OB,
            BLOCK_FC,
            BLOCK_FB,
            BLOCK_DB,
            BLOCK_SFC,
            BLOCK_SFB,
            BLOCK_SDB,
            BLOCK_UDT,

            // Types outside the compiler's range.
            STRUCT = 64,
            LIST = 65,
            STRUCT_S7_1200 = 66,
            LIST_S7_1200 = 67,
            DB = 68,
            VARIANT = 69,

            None = 255,
        }

        /// <summary>
        /// Sematic datatype mask for context checking
        /// </summary>
        [Flags]
        public enum EVPDatatypeContextMask
        {
            /// <summary>
            /// A variable declaration context.
            /// </summary>
            Elementar = 1, // Datatype can be used e.g. S7Code

            /// <summary>
            /// A variable declaration context.
            /// </summary>
            Array = 2, // Datatype can be used e.g. S7Code

            /// <summary>
            /// A variable declaration context.
            /// </summary>
            Structure = 4, // Datatype can be used e.g. S7Code

            /// <summary>
            /// Specify, that this datatype can be accepted by "any_pointer".
            /// </summary>
            AnyPointer = 8, // Datatype can be used inside "any_pointer"

            /// <summary>
            /// Specify, that this datatype can be accepted by a generic "POINTER".
            /// </summary>
            Pointer = 16, // Datatype can be used inside generic  "POINTER"

            /// <summary>
            /// Datatype is used in Timer or Counter context.
            /// </summary>
            TimerCounter = 32, // Datatype is used in Timer or Counter context

            /// <summary>
            /// Specify, that this datatype can be used as block pointer.
            /// </summary>
            BlockPointer = 64,

            BlockInstance = 128, // Datatype is SFB or FB block instance compatible

            /// <summary>
            /// Datatype is used in return value context.
            /// </summary>
            Return = 256,

            String = 512,

            UdtRef = 1024,

            FbRef = 2048,

            View = 4096,

            AT = 8192, // Datatype is an AT overlay of its predecessor

            BlockPointerOB = 65536,
            BlockPointerSFB = 131072,
            BlockPointerSFC = 262144,
            BlockPointerFB = 524288,
            BlockPointerDB = 1048576,
            BlockPointerSDB = 2097152,
            BlockPointerFC = 4194304,
            BlockPointerUDT = 16777216
        }

        #endregion

        #region Construktor and member fields

        /// <summary>
        /// Time constants in milliseconds: 24*60*60*1000 = 86,400,000, well inside int range.
        /// </summary>
        public const int StringDataSize = 0;
        public const int StringTotalSize = 0;
        public const string DispFmtHexTag = "X";
        public const string HexPrefix = "0x";
        public const int MilliSecondsOfDay = 24*60*60*1000;
        public const int MilliSecondsOfHour = 60*60*1000;
        public const int MilliSecondsOfMinute = 60*1000;
        public const int MilliSecondsOfSecond = 1000;

        public static readonly S7DataTypeBaseDefinition DT_BOOL = new S7OneBool("BOOL");
        public static readonly S7DataTypeBaseDefinition DT_BYTE = new S7OneByte("BYTE");

        public static readonly S7DataTypeBaseDefinition DT_INT8 = new S7OneByte("Integer8");

        public static readonly S7DataTypeBaseDefinition DT_INT = new S7TwoByteSigned("INT");
        public static readonly S7DataTypeBaseDefinition DT_INT16 = new S7TwoByteSigned("INT16");
        public static readonly S7DataTypeBaseDefinition DT_INTEGER16 = new S7TwoByteSigned("Integer16");
        public static readonly S7DataTypeBaseDefinition DT_Signed16 = new S7TwoByteSigned("Signed16");

        public static readonly S7DataTypeBaseDefinition DT_OctetString = new VPProfinetOctetString("OctetString");
        public static readonly S7DataTypeBaseDefinition DT_VisibleString = new S7String("VisibleString");

        public static readonly S7DataTypeBaseDefinition DT_UINT = new S7TwoByteUnsigned("UINT");
        public static readonly S7DataTypeBaseDefinition DT_UINT16 = new S7TwoByteUnsigned("UINT16");
        public static readonly S7DataTypeBaseDefinition DT_WORD = new S7TwoByteUnsigned("WORD");
        public static readonly S7DataTypeBaseDefinition DT_Unsigned16 = new S7TwoByteUnsigned("Unsigned16");

        public static readonly S7DataTypeBaseDefinition DT_DINT = new S7FourByteSigned("DINT");
        public static readonly S7DataTypeBaseDefinition DT_INT32 = new S7FourByteSigned("INT32");
        public static readonly S7DataTypeBaseDefinition DT_INTEGER32 = new S7FourByteSigned("Integer32");


        public static readonly S7DataTypeBaseDefinition DT_INTEGER64 = new S7EightByteSigned("Integer64");


        public static readonly S7DataTypeBaseDefinition DT_UDINT = new S7FourByteUnsigned("UDINT");
        public static readonly S7DataTypeBaseDefinition DT_DWORD = new S7FourByteUnsigned("DWORD");
        public static readonly S7DataTypeBaseDefinition DT_U_INT32 = new S7FourByteUnsigned("UINT32");
        public static readonly S7DataTypeBaseDefinition DT_Unsigned32 = new S7FourByteUnsigned("Unsigned32");

        public static readonly S7DataTypeBaseDefinition DT_Unsigned64 = new S7EightByteUnsigned("Unsigned64");

        public static readonly S7DataTypeBaseDefinition DT_F_MessageTrailer4Byte =
            new S7FourByteUnsigned("F_MessageTrailer4Byte");

        public static readonly S7DataTypeBaseDefinition DT_FLOAT = new S7FourByteFloat("FLOAT");
        public static readonly S7DataTypeBaseDefinition DT_FLOAT32 = new S7FourByteFloat("FLOAT32");

        public static readonly S7DataTypeBaseDefinition DT_FLOAT64 = new S7EightByteFloat("FLOAT64");

        public static readonly S7DataTypeBaseDefinition DT_STRING = new S7String("STRING");
        public static readonly S7DataTypeBaseDefinition DT_ARRAY = new S7Array("ARRAY");
        public static readonly S7DataTypeBaseDefinition DT_RECORD = new S7Array("RECORD");

        public static readonly S7DataTypeBaseDefinition DT_BYTE_ENUM = new S7ByteEnum("BYTE_ENUM");
        //Byte_Enum: E.g. "Bit" or "BitArea"

        public static readonly S7DataTypeBaseDefinition DT_U_INT16_ENUM = new S7UIntEnum("UINT_ENUM");
        //Byte_Enum: E.g. "Unsigned16", "Unsined"

        public static readonly S7DataTypeBaseDefinition DT_U_INT32_ENUM = new S7UDIntEnum("UDINT_ENUM");
        //Byte_Enum: E.g. "Unsigned32

        public static readonly S7DataTypeBaseDefinition DT_DATE = new S7ThreeByteDate("DATE");
        public static readonly S7DataTypeBaseDefinition DT_TIME = new S7ThreeByteTime("TIME");
        public static readonly S7DataTypeBaseDefinition DT_PASSWORD8 = new S7Password8Bytes("PASSWORD8");


        public static readonly S7DataTypeBaseDefinition DT_GSD_BIT = new S7OneBool("Bit");
        public static readonly S7DataTypeBaseDefinition DT_GSD_BITAREA = new S7ByteEnum("BitArea");
        //Byte_Enum: E.g. "Bit" or "BitArea"

        public static readonly S7DataTypeBaseDefinition DT_GSD_UNSIGNED8 = new S7OneByte("Unsigned8");
        public static readonly S7DataTypeBaseDefinition DT_GSD_UNSIGNED16 = new S7TwoByteUnsigned("Unsigned16");
        public static readonly S7DataTypeBaseDefinition DT_GSD_UNSIGNED32 = new S7FourByteUnsigned("Unsigned32");

        public static readonly S7DataTypeBaseDefinition DT_GSD_SIGNED8 = new S7OneByte("Signed8");
        public static readonly S7DataTypeBaseDefinition DT_GSD_SIGNED16 = new S7TwoByteSigned("Signed16");
        public static readonly S7DataTypeBaseDefinition DT_GSD_SIGNED32 = new S7FourByteSigned("Signed32");

        public static readonly S7DataTypeBaseDefinition DT_S7_BOOL = new S7Bool("BOOL");
        public static readonly S7DataTypeBaseDefinition DT_S7_BYTE = new S7Byte("BYTE");
        public static readonly S7DataTypeBaseDefinition DT_S7_CHAR = new S7Char("CHAR");
        public static readonly S7DataTypeBaseDefinition DT_S7_WORD = new S7Word("WORD");
        public static readonly S7DataTypeBaseDefinition DT_S7_D_WORD = new S7DWord("DWORD");
        public static readonly S7DataTypeBaseDefinition DT_S7_INT = new S7Int("INT");
        public static readonly S7DataTypeBaseDefinition DT_S7_D_INT = new S7DInt("DINT");
        public static readonly S7DataTypeBaseDefinition DT_S7_REAL = new S7Real("REAL");
       public static readonly S7DataTypeBaseDefinition DT_S7_DATE = new S7Date("DATE", "D");
        public static readonly S7DataTypeBaseDefinition DT_S7_TIME = new S7Time("TIME", "T");
        public static readonly S7DataTypeBaseDefinition DT_S5_TIME = new S5Time("S5TIME", "S5T");
        public static readonly S7DataTypeBaseDefinition DT_S7_TIME_OF_DAY = new S7TimeOfDay("TIME_OF_DAY", "TOD");
        public static readonly S7DataTypeBaseDefinition DT_S7_DATE_AND_TIME = new S7DateAndTime("DATE_AND_TIME", "DT");
        public static readonly S7DataTypeBaseDefinition DT_S7_ARRAY_OF_TYPE = new S7ArrayOfType("ARRAY", "ARRAY");
        public static readonly S7DataTypeBaseDefinition DT_S7_STRUCT = new S7Struct("STRUCTURE", "STRUCT");
        public static readonly S7DataTypeBaseDefinition DT_S7_UDT = new S7UDT("UDT", "UDT");
        public static readonly S7DataTypeBaseDefinition DT_S7_ANY = new S7Any("ANY");
        public static readonly S7DataTypeBaseDefinition DT_S7_TIMER = new S7Timer("TIMER");
        public static readonly S7DataTypeBaseDefinition DT_S7_COUNTER = new S7Counter("COUNTER");
        public static readonly S7DataTypeBaseDefinition DT_S7_POINTER = new S7Pointer("POINTER");
        public static readonly S7DataTypeBaseDefinition DT_S7_VOID = new S7Void("VOID");
        public static readonly S7DataTypeBaseDefinition DT_S7_VIEW = new S7View();
        public static readonly S7DataTypeBaseDefinition DT_S7_BLOCK_OB = new S7BlockOB("BLOCK_OB");
        public static readonly S7DataTypeBaseDefinition DT_S7_BLOCK_FB = new S7BlockFB("BLOCK_FB");
        public static readonly S7DataTypeBaseDefinition DT_S7_BLOCK_FC = new S7BlockFC("BLOCK_FC");
        public static readonly S7DataTypeBaseDefinition DT_S7_BLOCK_DB = new S7BlockDB("BLOCK_DB");
        public static readonly S7DataTypeBaseDefinition DT_S7_BLOCK_SFB = new S7BlockSFB("BLOCK_SFB");
        public static readonly S7DataTypeBaseDefinition DT_S7_BLOCK_SFC = new S7BlockSFC("BLOCK_SFC");
        public static readonly S7DataTypeBaseDefinition DT_S7_BLOCK_SDB = new S7BlockSDB("BLOCK_SDB");
        public static readonly S7DataTypeBaseDefinition DT_S7_BLOCK_UDT = new S7BlockUDT("BLOCK_UDT");
        public static readonly S7DataTypeBaseDefinition DT_S7_FB = new S7FB("FB", "FB");
        public static readonly S7DataTypeBaseDefinition DT_S7_SFB = new S7SFB("SFB", "SFB");

        private static readonly List<S7DataTypeBaseDefinition> MemberList = new List<S7DataTypeBaseDefinition>();

        // the only instances, that must be included at DataTypeRepository
        // current list of all declared Members

        /// <summary>
        /// Static Constructor, registers all public static datatype instances.
        /// </summary>
        static S7DataTypeBaseDefinition()
        {
            // Field initializers run before this body, so every DT_ instance already exists here.
            // Each is registered once per field, so instances that share a Tag (BOOL, BYTE, WORD,
            // INT, DINT, DATE, TIME, STRING, ARRAY, Signed16, Unsigned16, Unsigned32) all end up
            // in MemberList. The first-match lookups below then depend on the order GetFields
            // returns, which reflection does not guarantee.
            foreach (var field in typeof (S7DataTypeBaseDefinition).GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                // Only fields declared exactly as S7DataTypeBaseDefinition are registered. A
                // public static field declared as a subclass type would be skipped, as would any
                // non-datatype field.
                if (field.FieldType != typeof (S7DataTypeBaseDefinition))
                    continue;
                MemberList.Add((S7DataTypeBaseDefinition) field.GetValue(null));
            }
        }

        /// <summary>
        /// Internal Constructor
        /// </summary>
        internal S7DataTypeBaseDefinition(string tag, string shorttag = null)
        {
            Tag = tag;
            _shorttag = shorttag;

            if (string.IsNullOrEmpty(_shorttag))
                _shorttag = Tag;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public S7DataTypeBaseDefinition()
        {
        }

        #endregion

        #region System properties at Type

        /// <summary>
        /// Gets the dynamic auto-implementation for the  tag property.
        /// </summary>
        public string Tag { get; }

        private string _shorttag;

        /// <summary>
        /// Gets or sets the semantic (short) tag of the datatyp
        /// </summary>
        public string ShortTag
        {
            get { return _shorttag; }
            // Any assignment, including one equal to Tag, marks the short tag as explicit.
            set
            {
                _shorttag = value;
                HasShortTag = true;
            }
        }

        /// <summary>
        /// Gets the size is byte.
        /// </summary>
        public virtual int SizeInByte { get; set; } = 1;

        /// <summary>
        /// Gets the value type that is represented by this datatype.
        /// </summary>
        public virtual Type ValueType { get; internal set; } = typeof (string);

        /// <summary>
        /// Gets the dynamic auto-implementation for the has short tag property.
        /// TRUE = short tag is explicit defined to this datatype.
        /// FALSE = short tag is equals to tag
        /// </summary>
        public bool HasShortTag { get; private set; }

        /// <summary>
        /// Gets the language manager for the current datatype.
        /// </summary>
        public IVPLanguageManager Langloader
        {
            get { return VPS7SystemLanguageManager.Instance; }
        }

        /// <summary>
        /// Gets a value indicating whether this input has reference struct.
        /// </summary>
        public bool IsReferenceType
        {
            // True only for types that are both structured and fixed in size.
            get { return IsStructure && IsFixed; }
        }

        #endregion

        #region Virtual System dependend properties

        /// <summary>
        /// Gets a value indicating whether this instance is boolean.
        /// </summary>
        public virtual bool IsBoolean
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is numerical.
        /// </summary>
        public virtual bool IsNumerical
        {
            get { return false; }
        }
        /// <summary>
        /// Gets a value indicating whether this instance is an array.
        /// </summary>
        public virtual bool IsArray
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has a decimal point in
        /// its visible value.
        /// </summary>
        public virtual bool IsDecimalPoint
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is structure.
        /// </summary>
        public virtual bool IsStructure
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is S7 variable datatype.
        /// </summary>
        public virtual bool IsS7VariableType
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a fixed
        /// datatype with constant size.
        /// </summary>
        public virtual bool IsFixed
        {
            get { return true; }
        }


        /// <summary>
        /// Gets a datatype description.
        /// </summary>
        public virtual string DatatypeDescription
        {
            get { return Langloader.GetText(20010021); }
        }

        public virtual double MinValue
        {
            get { return 0; }
        }

        public virtual double MaxValue
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the view style ressource.
        /// </summary>
        public virtual string ViewStyleRessource
        {
            get { return "defaultDatatypeStyle"; }
        }

        /// <summary>
        /// Gets a short visible at collection lists at some UI elements.
        /// </summary>
        /// <value>The view style ressource.</value>
        public virtual string UICaption
        {
            get { return Tag; }
        }

        /// <summary>
        /// Gets the unique data type identifier.
        /// </summary>
        public virtual EVPS7DataTypes Type
        {
            get { return EVPS7DataTypes.ANY; }
        }

        /// <summary>
        /// Flag, that specifies in which context this datatype can be used.
        /// </summary>
        public virtual EVPDatatypeContextMask ContextFlag
        {
            get { return EVPDatatypeContextMask.Elementar; }
        }

        #endregion

        #region Generic properties for System datatypes

        /// <summary>
        /// The defacto total count of values of this datatype.
        /// </summary>
        public virtual int CountValues { get; set; } = 1;

        /// <summary>
        /// Returns a copy of all declared S7 datatypes at the app-domain.
        /// </summary>
        internal static S7DataTypeBaseDefinition[] Members
        {
            // Returns a new array on each call, so callers may modify it without touching the
            // registry.
            get { return MemberList.ToArray(); }
        }

        /// <summary>
        /// Gets a list of all datatypes that can be used as S7 variable declaration.
        /// </summary>
        public static IEnumerable<S7DataTypeBaseDefinition> S7VariableTypes
        {
            get { return Members.Where(member => member.IsS7VariableType); }
        }

        /// <summary>
        /// Gets the distinct S7 array sub-datatypes conditioned by certain rule. Parameter datatypes
        /// or specific (not CPU-plattform independend) types cannot be used as direct Token declaration, also ANY is
        /// forbidden.
        /// </summary>
        public static IEnumerable<S7DataTypeBaseDefinition> S7ArraySubTypes
        {
            get
            {
                // Keeps variable types usable in an elementar, array or structure context,
                // excludes ARRAY_OF_TYPE itself so arrays cannot nest directly, and sorts by Tag
                // for display.
                return
                    S7VariableTypes.Where(
                        member => (member.ContextFlag & (EVPDatatypeContextMask.Elementar | EVPDatatypeContextMask.Array | EVPDatatypeContextMask.Structure)) > 0 &&
                                  !(member.Type == EVPS7DataTypes.ARRAY_OF_TYPE)).OrderBy(dt => dt.Tag);
            }
        }
        /// <summary>
        /// Yields the allowed array dimension counts 1 through 6.
        /// </summary>
        public static IEnumerable<ushort> S7ArrayDimension
        {
            get
            { 
                for (ushort i = 1; i < 7; i++)
                    yield return i;
            }
        }

        #endregion

        #region Virtual member methods

        /// <summary>
        /// Converts a given raw value to Bool value
        /// </summary>
        /// <param name="value">The raw value in string representation</param>
        /// <param name="bitPos">the bit mask value</param>
        /// <returns>The Bool value</returns>
        public virtual byte RawToByte(string value, byte bitPos, byte originalValue)
        {
            return originalValue;
        }

        /// <summary>
        /// Converts a given raw value to Bool value
        /// </summary>
        /// <param name="value">The raw value in string representation</param>
        /// <param name="bitPos">the bit mask value</param>
        /// <returns>The Bool value</returns>
        public virtual byte RawToByte(string value, byte bitPos, byte endBit, byte originalValue)
        {
            return originalValue;
        }

        /// <summary>
        /// Converts a given raw value to an Int64 value
        /// </summary>
        /// <param name="value">The raw value in string representation</param>
        /// <returns>The int64 value</returns>
        public virtual Int64 RawToInt64(string value)
        {
            // The cast truncates toward zero, e.g. 3.9 gives 3 and -3.9 gives -3. This relies on
            // the subclass RawToDouble; the base returns 0.
            return (Int64) RawToDouble(value);
        }

        /// <summary>
        /// Converts a given raw value to double value
        /// </summary>
        /// <param name="value">The raw value in string representation</param>
        /// <returns>The real value</returns>
        public virtual double RawToDouble(string value)
        {
            return 0;
        }

        /// <summary>
        /// Converts a given raw value to double value
        /// </summary>
        /// <param name="value">The raw value in string representation</param>
        /// <returns>The real value</returns>
        public virtual string RawToString(double value, string displayFormat)
        {
            return string.Empty;
        }

        /// <summary>
        /// Converts a raw string to a byte array representation.
        /// </summary>
        /// <param name="value">The raw value in a string representation.</param>
        /// <returns></returns>
        public virtual byte[] RawToByteStream(string value)
        {
            // The base has no byte representation and returns null; callers must handle null.
            return null;
        }


        /// <summary>
        /// Converts a given byte array to a string value
        /// </summary>
        /// <param name="value">The byte array</param>
        /// <returns>The converted value</returns>
        public virtual string ByteToValueString(byte[] arr)
        {
            return string.Empty;
        }

        /// <summary>
        /// Converts a given byte array to a string value
        /// </summary>
        /// <param name="value">The byte array</param>
        /// <returns>The converted value</returns>
        public virtual string ByteToValueString(byte[] arr, byte bitPos)
        {
            // Without an override, the bit position is ignored and the array overload is used. The
            // three-argument overload below falls through the same way.
            return ByteToValueString(arr);
        }

        public virtual string ByteToValueString(byte[] arr, byte bitPos, byte endBit)
        {
            return ByteToValueString(arr, bitPos);
        }

        /// <summary>
        /// Tries to transform a string into a specified value. Returns an empty string if transform succeed.
        /// </summary>
        /// <param name="valueAsString">The value as string.</param>
        /// <returns>Randomly a iterated datatype instance, otherwise <see cref="NULL" /></returns>
        public virtual string TryParse(string valueAsString)
        {
            // The base returns null, not an empty string, so the base class reports failure for
            // every input.
            return null;
        }

        /// <summary>
        /// Tries to transform a string into a specified value. Returns an empty string if transform succeed.
        /// </summary>
        /// <param name="valueAsString">The value as string.</param>
        /// <returns>Randomly a iterated datatype instance, otherwise <see cref="NULL" /></returns>
        /// <typeparam name="TType">typemapped datatype</typeparam>
        public virtual bool TryParse<TType>(string valueAsString, out TType value)
        {
            // The base always fails and leaves value at the type's default. RawValueToTypedValue
            // therefore yields the per-case fallback unless a subclass overrides this method.
            value = default(TType);
            return false;
        }

        /// <summary>
        /// Converts proper type to string value.
        /// Since string is iterative type, it perform a default acceptable value.
        /// </summary>
        /// <param name="typeOfDataType">Type of the datatype.</param>
        /// <param name="valueAsString">The value as string.</param>
        /// <returns>System.Object.</returns>
        public virtual object RawValueToTypedValue(string valueAsString)
        {
            switch (Type)
            {
                case EVPS7DataTypes.BOOL:
                {
                    bool value;
                    return TryParse(valueAsString, out value) && value;
                }
                case EVPS7DataTypes.CHAR:
                {
                    // Hex literals are converted to the character itself before parsing, e.g.
                    // "B#16#41" becomes "A".
                    valueAsString = MakeCharValue(valueAsString);
                    char value;
                    return TryParse(valueAsString, out value) ? value : '\0';
                }
                case EVPS7DataTypes.BYTE:
                {
                    // Hex, L# and character literals are reduced to decimal text first, so
                    // TryParse only has to handle plain numbers.
                    valueAsString = MakeDecimalValue(valueAsString);
                    byte value;
                    return TryParse(valueAsString, out value) ? value : 0;
                }
                case EVPS7DataTypes.WORD:
                {
                    valueAsString = MakeDecimalValue(valueAsString);
                    ushort value;
                    return TryParse(valueAsString, out value) ? value : 0;
                }
                case EVPS7DataTypes.DWORD:
                {
                    valueAsString = MakeDecimalValue(valueAsString);
                    uint value;
                    return TryParse(valueAsString, out value) ? value : 0;
                }
                case EVPS7DataTypes.INT:
                {
                    valueAsString = MakeDecimalValue(valueAsString);
                    short value;
                    return TryParse(valueAsString, out value) ? value : 0;
                }
                case EVPS7DataTypes.DINT:
                {
                    valueAsString = MakeDecimalValue(valueAsString);
                    int value;
                    return TryParse(valueAsString, out value) ? value : 0;
                }
                case EVPS7DataTypes.REAL:
                {
                    valueAsString = MakeDecimalValue(valueAsString);
                    float value;
                    return TryParse(valueAsString, out value) ? value : 0f;
                }
                case EVPS7DataTypes.STRING:
                {
                    // Strips one pair of surrounding single quotes, then every double quote
                    // anywhere in the text.
                    valueAsString = MakeStringValue(valueAsString);
                    return valueAsString.Replace("\"", "");
                }
                case EVPS7DataTypes.TIME_OF_DAY:
                case EVPS7DataTypes.TIME:
                case EVPS7DataTypes.S5TIME:
                {
                    TimeSpan value;
                    return TryParse(valueAsString, out value) ? value : new TimeSpan();
                }
                case EVPS7DataTypes.DATE:
                case EVPS7DataTypes.DATE_AND_TIME:
                {
                    DateTime value;
                    return TryParse(valueAsString, out value) ? value : VPBaseDateTimestamps.S7TimestampBase90Instance;
                }
                case EVPS7DataTypes.TIMER:
                {
                    ushort value;
                    return TryParse(valueAsString, out value) ? value : 0;
                }
                case EVPS7DataTypes.COUNTER:
                {
                    uint value;
                    return TryParse(valueAsString, out value) ? value : 0;
                }
                case EVPS7DataTypes.ARRAY_OF_TYPE:
                {
                    string value;
                    if (!TryParse(valueAsString, out value))
                        return string.Empty;
                    return value;
                }
                case EVPS7DataTypes.ANY:
                case EVPS7DataTypes.STRUCTURE:
                case EVPS7DataTypes.UDT:
                case EVPS7DataTypes.FB:
                case EVPS7DataTypes.SFB:
                case EVPS7DataTypes.VOID:
                case EVPS7DataTypes.VIEW:
                case EVPS7DataTypes.POINTER:
                case EVPS7DataTypes.BLOCK_OB:
                case EVPS7DataTypes.BLOCK_FC:
                case EVPS7DataTypes.BLOCK_FB:
                case EVPS7DataTypes.BLOCK_DB:
                case EVPS7DataTypes.BLOCK_SFC:
                case EVPS7DataTypes.BLOCK_SFB:
                case EVPS7DataTypes.BLOCK_SDB:
                {
                    object value;
                    return TryParse(valueAsString, out value) ? value : null;
                }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Turns S7 literal forms into plain decimal text, e.g. "W#16#FF" becomes "255", "L#-5"
        /// becomes "-5" and 'A' becomes "65". Any exception, including one from a null input, is
        /// swallowed, and whatever tmp holds is returned.
        /// </summary>
        private string MakeDecimalValue(string valueAsString)
        {
            var tmp = valueAsString;

            try
            {
                // Contains, not StartsWith, so any prefix such as B#, W# or DW# before #16# is
                // accepted.
                if (tmp.Contains("#16#"))
                {
                    // If the hex part does not parse, tmp keeps only the text after #16#, not the
                    // whole input.
                    tmp = valueAsString.GetSequenceAfterToken("#16#", StringComparison.Ordinal);

                    long result;
                    // HexNumber allows no sign, but 16 hex digits can still produce a negative
                    // long, e.g. "FFFFFFFFFFFFFFFF" gives "-1".
                    if (long.TryParse(tmp ?? "", NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                        return result.ToString();
                }
                else if (tmp.TrimStart().StartsWith("L#"))
                {
                    tmp = valueAsString.GetSequenceAfterToken("L#", StringComparison.Ordinal);

                    long result;
                    // NumberStyles.Number also accepts group separators and a sign, e.g. "L#1,000"
                    // gives "1000".
                    if (long.TryParse(tmp ?? "", NumberStyles.Number, CultureInfo.InvariantCulture, out result))
                        return result.ToString();
                }
                else if (this.Type == EVPS7DataTypes.CHAR || tmp.StartsWith("\'"))
                {
                    char result;
                    if (S7DataTypeBaseDefinition.DT_S7_CHAR.TryParse(tmp,out result))
                        return ((ushort)result).ToString();
                }

            }
            catch (System.Exception)
            {
                // ignored
            }
            return tmp;
        }

        /// <summary>
        /// Converts a hex literal to a one-character string and leaves other input unchanged, so
        /// quoted characters reach TryParse as written.
        /// </summary>
        private string MakeCharValue(string valueAsString)
        {
            var tmp = valueAsString;
            try
            {
                if (tmp.Contains("#16#"))
                {
                    long result;
                    if (long.TryParse(valueAsString.GetSequenceAfterToken("#16#", StringComparison.Ordinal) ?? "", NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture, out result))
                    {
                        // Clamps to the char range 0..65535 so Convert.ToChar cannot overflow. A
                        // negative result can occur from 16 hex digits, e.g. "FFFFFFFFFFFFFFFF" is
                        // -1 and becomes '\0'.
                        if (result < 0)
                            result = 0;
                        else if (result > 65535)
                            result = 65535;
                        return Convert.ToChar(result).ToString();
                    }
                }
            }
            catch (System.Exception)
            {
                // ignored
            }
            return tmp;
        }

        /// <summary>
        /// Removes at most one leading and one trailing single quote, ignoring surrounding
        /// whitespace, then expands B#16#, W#16# or DW#16# literals into 1, 2 or 4 characters.
        /// </summary>
        private static string MakeStringValue(string valueAsString)
        {
            var tmp = valueAsString;
            try
            {
                if (tmp.TrimStart().StartsWith("\'"))
                    tmp = tmp.TrimStart().Substring(1);

                if (tmp.TrimEnd().EndsWith("\'"))
                    tmp = tmp.TrimEnd().Substring(0, tmp.TrimEnd().Length - 1);

                if (tmp.Contains("#16#"))
                {
                    uint result;
                    // The hex part is read from the unstripped input and must fit in a uint, i.e.
                    // at most 8 hex digits.
                    if (uint.TryParse(valueAsString.GetSequenceAfterToken("#16#", StringComparison.Ordinal) ?? "", NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture, out result))
                    {
                        var tmpAdr = new ByteHelper {UInteger0 = result};
                        // The prefix is tested on the raw input, so leading whitespace or a quote
                        // prevents expansion and the stripped text is returned instead. "DW" does
                        // not start with "W", so the two checks do not overlap.
                        if (valueAsString.StartsWith("B"))
                            return tmpAdr.CastDecimalToCharString(1);
                        if (valueAsString.StartsWith("W"))
                            return tmpAdr.CastDecimalToCharString(2);
                        if (valueAsString.StartsWith("DW"))
                            return tmpAdr.CastDecimalToCharString(4);
                    }
                }
            }
            catch (System.Exception)
            {
                // ignored
            }
            return tmp;
        }

        #endregion

        #region System member methods

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns>returns a shallow copy of this instance.</returns>
        public virtual S7DataTypeBaseDefinition Clone()
        {
            // The base returns null, so CreateInstance returns null for any registered type whose
            // class does not override Clone.
            return null;
        }

        /// <summary>
        /// Returns the tag of this instance.
        /// </summary>
        /// <returns>The tag of this datatype.</returns>
        public override string ToString()
        {
            return Tag;
        }

        /// <summary>
        /// Equalses the type.
        /// </summary>
        /// <param name="datatype">The datatype.</param>
        /// <returns></returns>
        public bool EqualsType(S7DataTypeBaseDefinition datatype)
        {
            // Two instances are the same type if Equals holds or their Tags match exactly
            // (case-sensitive). This makes distinct instances with the same Tag, such as DT_BOOL
            // and DT_S7_BOOL, equal here.
            if (datatype != null)
            {
                if (Equals(datatype))
                    return true;
                if (Tag == datatype.Tag)
                    return true;
            }
            return false;
        }

        #endregion

        #region Static functions

        /// <summary>
        /// Tries to parse by search tag inside public static registered factory singleton instances.
        /// </summary>
        /// <param name="typeOfDataType">Type of the data type.</param>
        /// <returns></returns>
        public static S7DataTypeBaseDefinition Parse(string typeOfDataType)
        {
            // Matches Tag only, case-insensitively, and returns the first registered match. For a
            // shared tag like "BOOL", the result may be either the S7 variable type or the other
            // one.
            if (!string.IsNullOrEmpty(typeOfDataType))
                return
                    MemberList.FirstOrDefault(
                        dtype => string.Equals(typeOfDataType, dtype.Tag, StringComparison.InvariantCultureIgnoreCase));
            return null;
        }

        /// <summary>
        /// Tries to parse by search <see cref="EVPS7DataTypes" />  inside public static registered factory singleton instances.
        /// </summary>
        /// <param name="typeOfDataType">Type of the data type.</param>
        /// <returns></returns>
        public static S7DataTypeBaseDefinition Parse(EVPS7DataTypes typeOfDataType, bool? isS7VariableType = null)
        {
            // With isS7VariableType null the first instance of that kind is returned. Otherwise
            // only instances whose IsS7VariableType equals the given value are considered.
            return MemberList.FirstOrDefault(
                dtype => typeOfDataType == dtype.Type && (!isS7VariableType.HasValue || dtype.IsS7VariableType == isS7VariableType.Value));
        }

        /// <summary>
        /// Tries to parse by search tag inside public static registered factory singleton instances.
        /// </summary>
        /// <param name="typeOfDataType">Type of the data type.</param>
        /// <returns></returns>
        public static S7DataTypeBaseDefinition ParseParameterDataType(string typeOfDataType)
        {
            // STRING and VisibleString may resolve to any registered instance with that tag. Every
            // other tag resolves only to a type that is not an S7 variable type.
            if (string.Equals(typeOfDataType, DT_STRING.Tag, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(typeOfDataType, DT_VisibleString.Tag, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(typeOfDataType))
                    return
                        MemberList.FirstOrDefault(
                            dtype => string.Equals(typeOfDataType, dtype.Tag, StringComparison.InvariantCultureIgnoreCase));
            }
            else
            {
                if (!string.IsNullOrEmpty(typeOfDataType))
                    return
                        MemberList.FirstOrDefault(
                            dtype => string.Equals(typeOfDataType, dtype.Tag, StringComparison.InvariantCultureIgnoreCase) &&
                                     (!dtype.IsS7VariableType));
            }
            return null;
        }

        /// <summary>
        /// Tries to parse by search tag inside public static registered factory singleton instances.
        /// </summary>
        /// <param name="typeOfDataType">Type of the data type.</param>
        /// <returns></returns>
        public static S7DataTypeBaseDefinition ParseS7VariableDataType(string typeOfDataType)
        {
            S7DataTypeBaseDefinition datatype = null;
            if (!string.IsNullOrEmpty(typeOfDataType))
            {
                // The comparison is ordinal and case-sensitive, so only the exact text
                // "ARRAY_OF_TYPE" is mapped to "ARRAY".
                if ("ARRAY_OF_TYPE".Equals(typeOfDataType)) // map unambiguous datatype for compound types
                    typeOfDataType = "ARRAY";

                // Accepts either the long tag or the short tag, e.g. "TOD" or "TIME_OF_DAY", but
                // only among S7 variable types.
                datatype =
                    MemberList.FirstOrDefault(
                        dtype =>
                            (string.Equals(typeOfDataType, dtype.Tag, StringComparison.InvariantCultureIgnoreCase) || 
                            string.Equals(typeOfDataType, dtype._shorttag, StringComparison.InvariantCultureIgnoreCase)) &&
                            (dtype.IsS7VariableType));
            }
            return datatype;
        }

        /// <summary>
        /// Indicates whether a specified datatype exists.
        /// </summary>
        /// <param name="typeOfDataType">Type of data type.</param>
        /// <returns></returns>
        public static bool Exists(string typeOfDataType)
        {
            // Unlike Parse, this uses the current culture and accepts short tags and both variable
            // and parameter types. A null argument matches nothing and returns false.
            return
                MemberList.Any(
                    dtype =>
                        string.Equals(typeOfDataType, dtype.Tag, StringComparison.CurrentCultureIgnoreCase) ||
                        string.Equals(typeOfDataType, dtype._shorttag, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <returns></returns>
        public static S7DataTypeBaseDefinition CreateInstance(bool isS7Variable)
        {
            // Defaults to the ANY tag. For a parameter type, this succeeds only if some
            // non-variable type carries that tag.
            return CreateInstance(isS7Variable, DT_S7_ANY.Tag);
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="isS7Variable">if set to <c>true</c> [is s7 variable].</param>
        /// <param name="datatypeTag">The datatype tag.</param>
        /// <returns></returns>
        public static S7DataTypeBaseDefinition CreateInstance(bool isS7Variable, string datatypeTag)
        {
            // Returns a clone, never the registered instance, so callers may modify the result. It
            // is null when the tag is unknown for the chosen kind or when Clone is not overridden.
            var type = isS7Variable ? ParseS7VariableDataType(datatypeTag) : ParseParameterDataType(datatypeTag);
            if (type == null)
                return null;
            return type.Clone();
        }

        #endregion
    }
}
