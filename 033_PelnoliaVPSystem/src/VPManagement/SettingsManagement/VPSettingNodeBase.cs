/*
 * Base node for the settings tree: the Id, Name, Type and Value properties are stored as XML
 * attributes. ProvideValue turns the Value string into the CLR type that Type names, and the typed
 * accessors in VPViewContainerSetting rely on it.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    public class VPSettingNodeBase
    {
        #region Public Fields

        /// <summary>
        /// Gets or sets the unique identifier of the view property.
        /// </summary>
        /// <value>
        /// Returns unique identifier of the view property.
        /// </value>
        [XmlAttribute]
        public uint Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the view property.
        /// </summary>
        /// <value>
        /// Returns name of the view property.
        /// </value>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the view property data.
        /// </summary>
        /// <value>
        /// Returns type of the view property.
        /// </value>
        [XmlAttribute]
        public TypeCode Type { get; set; }

        /// <summary>
        /// Gets or sets the value of the view property.
        /// </summary>
        /// <value>
        /// Returns value of the view property.
        /// </value>
        [XmlAttribute]
        public string Value { get; set; }

        #endregion

        /// <summary>
        /// Query method to get the real value of <see cref="Value"/> depending on <see cref="Type"/>.
        /// </summary>
        /// <returns></returns>
        public object ProvideValue()
        {
            // The boxed result has exactly the type Type names. For example, Type Int32 with "42"
            // returns a boxed int, so a check such as "is long" in ValueAsLong fails and yields 0.
            // Object, DBNull, String, unknown codes and any failed parse all return the raw Value
            // string, which may be null.
            switch (Type)
            {
                case TypeCode.Object:
                    break;
                case TypeCode.DBNull:
                    break;
                case TypeCode.Boolean:
                    {
                        // bool.TryParse ignores case, so both "True", as written by ValueAsBool,
                        // and "false" are accepted.
                        if (bool.TryParse(Value, out bool result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.Char:
                    {
                        if (char.TryParse(Value, out char result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.SByte:
                    {
                        if (sbyte.TryParse(Value, out sbyte result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.Byte:
                    {
                        if (byte.TryParse(Value, out byte result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.Int16:
                    {
                        if (Int16.TryParse(Value, out Int16 result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.UInt16:
                    {
                        if (UInt16.TryParse(Value, out UInt16 result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.Int32:
                    {
                        // The integer parses use the current culture and the default integer
                        // style. "1,000" fails, and the raw string is returned.
                        if (int.TryParse(Value, out int result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.UInt32:
                    {
                        if (uint.TryParse(Value, out uint result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.Int64:
                    {
                        if (Int64.TryParse(Value, out Int64 result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.UInt64:
                    {
                        if (UInt64.TryParse(Value, out UInt64 result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.Single:
                    {
                        // Single and Double are parsed with en-GB and NumberStyles.Any, so "." is
                        // the decimal mark and "," groups thousands. For example, "1,000.5" gives
                        // 1000.5. The invariant-culture strings written by ValueAsDouble parse the
                        // same way.
                        if (float.TryParse(Value, NumberStyles.Any, new CultureInfo("en-GB"), out float result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.Double:
                    {
                        if (double.TryParse(Value, NumberStyles.Any, new CultureInfo("en-GB"), out double result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.Decimal:
                    {
                        // Decimal and DateTime use the current culture instead of en-GB, so the
                        // same text can parse differently on machines with other regional
                        // settings.
                        if (decimal.TryParse(Value, out decimal result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.DateTime:
                    {
                        if (DateTime.TryParse(Value, out DateTime result))
                        {
                            return result;
                        }
                    }
                    break;
                case TypeCode.String:
                default:
                    break;
            }

            // Fall-through result: the unparsed string itself.
            return Value;
        }
    }
}
