/*
 * Builds the typed value wrappers behind IVPContentValue from raw objects. Each CreateContentValue
 * overload ends in the nested creator's Create: one overload works out the EVPValueType from the
 * value with VPDataConvertFunction.GetValueType, and the other takes the type from the caller.
 * Create then uses a switch on that type to pick the wrapper class and its default for a null
 * input. Every wrapper in a numeric branch expects the boxed value to already have that branch's
 * exact CLR type. Unboxing to any other type throws InvalidCastException.
 */
using System;
using System.Data.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPObjects.VPData.Values
{
    /// <summary>
    /// Bietet eine Klasse zum Erstellen von Werten mit verschiedenen Typen.
    /// </summary>
    public class VPContentValueFactory
    {
        /// <summary>
        /// Fabrik Instanz.
        /// </summary>
        public static VPContentValueFactory Instance = new VPContentValueFactory();

        /// <summary>
        /// Each factory instance owns its own creator, so the static Instance and separately
        /// constructed factories do not share one.
        /// </summary>
        private readonly VPContentValueFactoryCreator _creator;

        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse VPContentValueFactory.
        /// </summary>
        public VPContentValueFactory()
        {
            _creator = new VPContentValueFactoryCreator();
        }

        /// <summary>
        /// Erzeugt ein Objekt mit der Wertkapselung.
        /// </summary>
        /// <returns></returns>
        public IVPContentValue CreateContentValue(object value)
        {
            // The type comes from the value itself, so the wrapper matches the runtime type of
            // whatever the caller passes in.
            var type = VPDataConvertFunction.GetValueType(value);
            return _creator.Create(value, type);
        }

        /// <summary>
        /// Erzeugt ein Objekt mit der Wertkapselung.
        /// </summary>
        /// <returns></returns>
        public IVPContentValue CreateContentValue(object value, VPDataConvertFunction.EVPValueType type)
        {
            return _creator.Create(value, type);
        }

        /// <summary>
        /// Bietet eine Klasse zum Erstellung von speziell diversen Typen.
        /// </summary>
        /// <remarks>
        /// Durch die Umwandelung des Objektes auf der internen Datentyparchitektur wird nach die eigentliche 
        /// Umwandelung in den Werten oder nach speziellen Bedingungen verfahren.
        /// </remarks>
        internal class VPContentValueFactoryCreator
        {
            /// <summary>
            /// Virtual, so a derived creator can override how a given type is mapped to a wrapper.
            /// </summary>
            public virtual IVPContentValue Create(object value, VPDataConvertFunction.EVPValueType type)
            {
                switch (type)
                {
                    // DWORD is an alias here: both cases build a uint wrapper tagged UINT32, so
                    // the stored ValueType is UINT32 even when DWORD was asked for.
                    case VPDataConvertFunction.EVPValueType.UINT32:
                    case VPDataConvertFunction.EVPValueType.DWORD:
                        // A null input becomes the zero of the branch's own type before unboxing,
                        // because unboxing null would throw.
                        if (value == null) value = (uint) 0;
                        return new VPContentValueNumeric<uint>((uint) value,
                            VPDataConvertFunction.EVPValueType.UINT32);
                    case VPDataConvertFunction.EVPValueType.FLOAT:
                        if (value == null) value = 0F;
                        return new VPContentValueNumeric<float>((float) value, type);
                    case VPDataConvertFunction.EVPValueType.DOUBLE:
                        if (value == null) value = 0.0D;
                        return new VPContentValueNumeric<double>((double) value, type);
                    case VPDataConvertFunction.EVPValueType.BIT:
                        if (value == null) value = false;
                        return new VPContentValueBool((bool) value, type);
                    case VPDataConvertFunction.EVPValueType.INT8:
                        if (value == null) value = (SByte) 0;
                        return new VPContentValueNumeric<sbyte>((sbyte) value, type);
                    case VPDataConvertFunction.EVPValueType.UINT16:
                    // WORD is stored as UINT16, the same way DWORD becomes UINT32.
                    case VPDataConvertFunction.EVPValueType.WORD:
                        if (value == null) value = (UInt16) 0;
                        return new VPContentValueNumeric<ushort>((ushort) value,
                            VPDataConvertFunction.EVPValueType.UINT16);
                    case VPDataConvertFunction.EVPValueType.UINT64:
                        if (value == null) value = (UInt64) 0;
                        return new VPContentValueNumeric<UInt64>((UInt64) value, type);
                    case VPDataConvertFunction.EVPValueType.UINT8:
                    // Unlike the two cases above, the normalised tag here is BYTE, so a request
                    // for UINT8 yields a wrapper tagged BYTE.
                    case VPDataConvertFunction.EVPValueType.BYTE:
                        if (value == null) value = (Byte) 0;
                        return new VPContentValueNumeric<byte>((byte) value,
                            VPDataConvertFunction.EVPValueType.BYTE);
                    case VPDataConvertFunction.EVPValueType.INT16:
                        if (value == null) value = (Int16) 0;
                        return new VPContentValueNumeric<Int16>((Int16) value, type);
                    case VPDataConvertFunction.EVPValueType.INT32:
                        if (value == null) value = 0;
                        return new VPContentValueNumeric<Int32>((Int32) value, type);
                    case VPDataConvertFunction.EVPValueType.INT64:
                        if (value == null) value = (Int64) 0;
                        return new VPContentValueNumeric<Int64>((Int64) value, type);
                    case VPDataConvertFunction.EVPValueType.STRING:
                        if (value == null) value = string.Empty;
                        // Strings accept any object through ToString, so this branch never fails
                        // on a type mismatch.
                        return new VPContentValueString(value.ToString(), type);
                    case VPDataConvertFunction.EVPValueType.DATETIME:
                        if (value == null) value = VPBaseDateTimestamps.TimeStampBase84;
                        // A DateTime is used as is. An int goes straight to GetLocalTime, and
                        // anything else is parsed from its text. For example, "1000" gives
                        // GetLocalTime(1000), while "abc", or a long above int.MaxValue, falls
                        // back to TimeStampBase84.
                        if (!(value is DateTime))
                        {
                            if (value is int)
                            {
                                value = VPDataConvertFunction.GetLocalTime(Convert.ToInt64(value));
                            }
                            else
                            {
                                int result;
                                value = int.TryParse(value.ToString(), out result)
                                    ? VPDataConvertFunction.GetLocalTime(result)
                                    : VPBaseDateTimestamps.TimeStampBase84;
                            }
                        }
                        return new VPContentValueDateTime((DateTime) value, type);
                    case VPDataConvertFunction.EVPValueType.BINARY:
                        // Content stays null when the value is null or is neither a Binary nor a
                        // byte array.
                        byte[] binaryContent = null;
                        if (value != null)
                        {
                            // A Binary is copied out with ToArray. A byte[] is stored as the same
                            // array instance, so later changes by the caller show through the
                            // wrapper.
                            if (value is Binary)
                                binaryContent = ((Binary) value).ToArray();
                            else if (value.GetType().IsArray && value.GetType().GetElementType() == typeof(byte))
                                binaryContent = (byte[])value;
                        }
                        return new VPContentValueBinary(binaryContent, type);
                    case VPDataConvertFunction.EVPValueType.XML:
                        // The XML branch has no null check of its own; GetXmlContent handles null.
                        return new VPContentValueXml(GetXmlContent(value), type);
                    case VPDataConvertFunction.EVPValueType.GUID:
                        // The value must already be a boxed Guid. A string holding a Guid is not
                        // parsed here.
                        return new VPContentValueGuid((Guid) value, type);
                    default:
                        // Any type not listed above is stored as its text, but keeps the requested
                        // type tag.
                        return new VPContentValueString(value.ToString(), type);
                }
            }

            /// <summary>
            /// An XElement is returned as the same instance. Anything else is parsed from its
            /// ToString text.
            /// </summary>
            private static XElement GetXmlContent(object value)
            {
                XElement returnValue;
                try
                {
                    if (value is XElement)
                        return (XElement) value;
                    returnValue = XElement.Parse(value.ToString());
                }
                catch (Exception exp)
                {
                    // Any failure, including a parse error or a null value whose ToString throws,
                    // gives an empty element named "default" instead of an exception.
                    returnValue = new XElement("default");
                }
                return returnValue;
            }
        }
    }
}
