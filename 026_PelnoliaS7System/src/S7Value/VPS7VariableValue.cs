/*
 * Four value classes hold a char, a byte, a 16-bit and a 32-bit unsigned value on top of the
 * generic VPS7Value<T> base. Each class turns an assigned object into its typed value through
 * TryCast. It renders that value three ways: as plain text, as S7 literal text, and as text chosen
 * by ValueDisplayFormat. Setting the value through the IVPValueBase interface runs TryCast and
 * then raises change notices for the three string properties, so bound views re-read them.
 * VerifyValue returns InternalValue, clamped to the type limits only when its guard holds, and the
 * remaining interface members forward to the base.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using Pelnolia.VPSystem;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.S7System.Extension;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Code.Graphical;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.S7Value.Interface;


namespace Pelnolia.S7System.S7Value
{
	#region VPS7VariableValueChar
	/// <summary>
	/// Holds one character; the base is seeded with a space, and TryCast reads control-symbol
	/// sequences or, in binary display, a bit string.
	/// </summary>
	public class VPS7VariableValueChar : VPS7Value<char>, IVPS7VariableValue
	{
		#region CTOR

		public VPS7VariableValueChar(IVPS7Variable owner) : base(owner, ' ')
		{
		}

		#endregion


		#region Properties

		/// <summary>
		/// When set, ValueAsString shows the character with a leading "$" control prefix.
		/// </summary>
		internal bool HasControlSymbol { get; set; }
		internal bool IsHexFormat { get; set; }

		public string ValueAsString
		{
			get
			{
				string value = this.CastS7CharToString(Value);

				// The prefix is added only once, so text that already begins with "$" is returned
				// unchanged.
				if (HasControlSymbol && (!value.StartsWith("$")))
				{
					value = ("$" + value);
				}

				return (value);
			}
		}

		public string ValueAsS7Format
		{
			get
			{
				return ("'" + this.CastS7CharToString(Value) + "'");
			}
		}

		public string ValueAsDisplayFormat
		{
			get
			{
				// Every format reads the same stored char; formats without a case here, including
				// CharFormat, fall back to the quoted S7 form.
				switch (ValueDisplayFormat)
				{
					case EVPS7VariableValueDisplayFormat.BinaryFormat:
						{
							return (this.FormatValueToBinary(Convert.ToInt64(Value)));
						}
					case EVPS7VariableValueDisplayFormat.DecimalFormat:
						{
							byte[] byteArray = BitConverter.GetBytes(Value);

							return String.Format("{0:d}", BitConverter.ToInt16(byteArray, 0));
						}
					case EVPS7VariableValueDisplayFormat.HexFormat:
						{
							byte[] byteArray = BitConverter.GetBytes(Value);

							return String.Format("16#{0:x2}", BitConverter.ToUInt16(byteArray, 0));
						}
					default:
						{
							return (ValueAsS7Format);
						}
				}
			}
		}

		public string ValueAsDefaultCall
		{
			get
			{
				// A fixed operand string, independent of Value.
				return "MB0";
			}
		}

		object IVPValueBase.Value
		{
			get 
			{ 
				return Value; 
			}

			set 
			{
				// Null maps straight to the null character and skips both TryCast and the three
				// change notices.
				if (value == null)
				{
					Value = '\0';
				}
				else
				{
					// TryCast applies the current ValueDisplayFormat, so the same text can give
					// different characters in binary and in other display modes.
					Value = TryCast(value);

					OnPropertyChanged("ValueAsString");
					OnPropertyChanged("ValueAsS7Format");
					OnPropertyChanged("ValueAsDisplayFormat");
				}
			}
		}

		#endregion


		#region Public Functions

		public override char TryCast(object value)
		{
			// Clears the error left by any earlier conversion before this attempt.
			S7ValueException = null;

			if (value == null)
			{
				return ('\0');
			}

			if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat) && (value is string))
			{
				// Surrounding spaces are removed before the bit string is read.
				value = this.FormatBinaryToValue(((string)value).Trim());

				return (this.CastTo<char>(value, true));
			}

			// Any other input, including strings in non-binary formats, goes through the
			// control-symbol interpreter.
			return (this.InterpretControlSymbolSequence(value));
		}

		public override char VerifyValue()
		{
			// Verify whether we edit an simple S7 data type. Only simple datatypes need an 
			// range checking!
			if ((Owner != null) && 
				(Math.Abs(Owner.DataType.DataTypeSpecification.MinValue) < Epsilon) && 
				(Math.Abs(Owner.DataType.DataTypeSpecification.MaxValue) < Epsilon)) 
			{
				Char newChar;

				if (Char.TryParse(InternalValue.ToString(CultureInfo.InvariantCulture), out newChar))
				{
					// Check for low limit violations.
					if (newChar < S7DataTypeBaseDefinition.DT_S7_CHAR.MinValue)
					{
						newChar = (char)(ushort)S7DataTypeBaseDefinition.DT_S7_CHAR.MinValue;
					}
					else 
					{
						// Check for upper limit violations.
						if (newChar > S7DataTypeBaseDefinition.DT_S7_CHAR.MaxValue)
						{
							newChar = (char)(ushort)S7DataTypeBaseDefinition.DT_S7_CHAR.MaxValue;
						}
					}

					return (newChar);
				}
			}

			// When the guard is false or the parse fails, the stored value is returned unchanged.
			return (InternalValue);
		}

		#endregion


		#region IVPValueBase

		/// <summary>
		/// The explicit IVPValueBase members forward to the base, so callers through the interface
		/// see the same state as callers of the class.
		/// </summary>
		TypeCode IVPValueBase.ValueTypeCode
		{
			get
			{
				return (base.ValueTypeCode);
			}
		}

		EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
		{
			get
			{
				return (base.ValueSubTypeCode);
			}

			set
			{
				base.ValueSubTypeCode = value;
			}
		}

		bool IVPValueBase.HasDataError
		{
			get
			{
				return (base.HasDataError);
			}
		}

		#endregion
	}
	#endregion

	#region VPS7VariableValueByte
	/// <summary>
	/// Holds one byte, displayed as binary, signed decimal, a quoted character or the default B#16#
	/// form.
	/// </summary>
	public class VPS7VariableValueByte : VPS7Value<byte>, IVPS7VariableValue
	{
		#region CTOR

		public VPS7VariableValueByte(IVPS7Variable owner) : base(owner, (byte)(0))
		{
		}

		#endregion


		#region Properties

		public string ValueAsString
		{
			get
			{
				return (Convert.ToString(Value));
			}
		}

		public string ValueAsS7Format
		{
			get
			{
				// Two uppercase hex digits: 10 becomes "B#16#0A" and 255 becomes "B#16#FF".
				return (String.Format("B#16#{0:X2}", Value));
			}
		}

		public string ValueAsDisplayFormat
		{
			get
			{
				switch (ValueDisplayFormat)
				{
					case EVPS7VariableValueDisplayFormat.BinaryFormat:
						{
							return (this.FormatValueToBinary(Convert.ToInt64(Value)));
						}
					case EVPS7VariableValueDisplayFormat.DecimalFormat:
						{
							// The cast reads the byte as signed, so 200 displays as -56 while 127
							// stays 127.
							return (String.Format("{0:d}", ((sbyte)(Value))));
						}
					case EVPS7VariableValueDisplayFormat.CharFormat:
						{
							return ("'" + this.CastByteToCharString(Value) + "'");
						}
					default:
						{
							return (ValueAsS7Format);
						}
				}
			}
		}

		public string ValueAsDefaultCall
		{
			get
			{
				return "MB0";
			}
		}

		object IVPValueBase.Value
		{
			get
			{
				return (Value);
			}

			set
			{
				// As for the char value, null becomes zero without TryCast or change notices.
				if (value == null)
				{
					Value = (byte)0;
				}
				else
				{
					Value = TryCast(value);

					OnPropertyChanged("ValueAsString");
					OnPropertyChanged("ValueAsS7Format");
					OnPropertyChanged("ValueAsDisplayFormat");
				}
			}
		}

		#endregion


		#region Public Functions

		public override byte TryCast(object value)
		{
			S7ValueException = null;

			// A binary string is turned into a value first and then still passes through CastHexTo
			// below.
			if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat) && 
				(value is string))
			{
				value = this.FormatBinaryToValue((((string)value)));
			}
			else
			{
				if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.CharFormat) && 
					((value is string) && (((string)value).Length > 0)))
				{
					// Only the first character counts, so "AB" gives 65; a character above 255
					// makes Convert.ToByte throw an OverflowException.
					return (Convert.ToByte(((string)value)[0]));
				}
			}

			// Reached by every input that is not a non-empty string in CharFormat; ToString is
			// called on value here, so the setter's null check comes first.
			return (this.CastHexTo<byte>(value.ToString()));
		}

		public override byte VerifyValue()
		{
			// Verify whether we edit an simple S7 data type. Only simple datatypes need an 
			// range checking!
			if ((Owner != null) && 
				(Math.Abs(S7DataTypeBaseDefinition.DT_S7_BYTE.MinValue) < Epsilon) && 
				(Math.Abs(S7DataTypeBaseDefinition.DT_S7_BYTE.MaxValue) < Epsilon)) 
			{
				Byte newByte;

				if (Byte.TryParse(InternalValue.ToString(CultureInfo.InvariantCulture), out newByte))
				{
					// Check for low limit violations.
					if (newByte < S7DataTypeBaseDefinition.DT_S7_BYTE.MinValue)
					{
						newByte = (byte)S7DataTypeBaseDefinition.DT_S7_BYTE.MinValue;
					}
					else 
					{
						// Check for upper limit violations.
						if (newByte > S7DataTypeBaseDefinition.DT_S7_BYTE.MaxValue)
						{
							newByte = (byte)S7DataTypeBaseDefinition.DT_S7_BYTE.MaxValue;
						}
					}

					return (newByte);
				}
			}

			// When the guard is false or the parse fails, the stored byte is returned unchanged.
			return (InternalValue);
		}

		#endregion


		#region IVPValueBase

		TypeCode IVPValueBase.ValueTypeCode
		{
			get
			{
				return (base.ValueTypeCode);
			}
		}

		EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
		{
			get
			{
				return (base.ValueSubTypeCode);
			}

			set
			{
				base.ValueSubTypeCode = value;
			}
		}

		bool IVPValueBase.HasDataError
		{
			get
			{
				return (base.HasDataError);
			}
		}

		#endregion
	}
	#endregion

	#region VPS7VariableValueUInt32
	/// <summary>
	/// Holds a 32-bit unsigned value, displayed as DWORD, signed decimal, four characters, REAL,
	/// TIME, TIME_OF_DAY or pointer text.
	/// </summary>
	public class VPS7VariableValueUInt32 : VPS7Value<uint>, IVPS7VariableValue
	{
		#region CTOR

		public VPS7VariableValueUInt32(IVPS7Variable owner) : base(owner, 0U)
		{
		}

		#endregion


		#region Properties

		public virtual string ValueAsString
		{
			get
			{
				// In RealFormat the plain string is the same exponential en-US text as the display
				// form, not the integer.
				if (ValueDisplayFormat == EVPS7VariableValueDisplayFormat.RealFormat)
				{
					return (String.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", ValueAsRealFormat));
				}
				
				return (Convert.ToString(Value));
			}
		}

		public virtual string ValueAsS7Format
		{
			get
			{
				// Eight uppercase hex digits: 255 becomes "DW#16#000000FF".
				return (String.Format("DW#16#{0:X8}", Value));
			}
		}

		public virtual string ValueAsDisplayFormat
		{
			get
			{
				switch (ValueDisplayFormat)
				{
					case EVPS7VariableValueDisplayFormat.BinaryFormat:
						return (this.FormatValueToBinary(Convert.ToInt64(Value)));

					case EVPS7VariableValueDisplayFormat.DecimalFormat:
						// Zero shows as an empty string here and in CharFormat.
						if (Value == 0)
						{
							return String.Empty;
						}
						else
						{
							byte[] byteArray = BitConverter.GetBytes(Value);

							// The bits are read as a signed 32-bit number: 0xFFFFFFFF shows as
							// "L#-1" and 100 as "L#100".
							return String.Format("L#{0}", BitConverter.ToInt32(byteArray, 0));
						}

					case EVPS7VariableValueDisplayFormat.CharFormat:

						if (Value == 0)
						{
							return String.Empty;
						}
						else
						{
							return ("'" + this.CastDWordToCharString(Value) + "'");
						}

					case EVPS7VariableValueDisplayFormat.RealFormat:
						// A non-zero ValueAsRealFormat takes precedence; only when it is zero is
						// the raw value converted by the communication driver helper.
						if (Math.Abs(ValueAsRealFormat) > 0.0)
						{
							return (String.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", ValueAsRealFormat));
						}
						else
						{
							float floatValue;

							if (VPBindingManager.Instance.S7ComDriverHelper.GetS7RealFromUint(Value, out floatValue))
							{
								return (String.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", floatValue));
							}

							// If the driver helper fails, the bits are read as a signed integer
							// and that integer is shown in exponential form, e.g. 100 as
							// "1.000000e+002".
							byte[] byteArray = BitConverter.GetBytes(Value);

							return (String.Format(CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), "{0:e}", BitConverter.ToInt32(byteArray, 0)));
						}

					case EVPS7VariableValueDisplayFormat.TimeFormat:
						// The bits are read as a signed millisecond count, so a negative TIME is
						// possible; 1500 gives 1.5 seconds.
						byte[] byteArray1 = BitConverter.GetBytes(Value);
						TimeSpan timeSpan = new TimeSpan(BitConverter.ToInt32(byteArray1, 0) * TimeSpan.TicksPerMillisecond);

						return VPS7VariableValueIecTime.MakeS7FormatStream(timeSpan);

					case EVPS7VariableValueDisplayFormat.TimeOfDayFormat:

						// Here Value is used unsigned as a millisecond count; 3600000 gives one
						// hour.
						TimeSpan timeOfDayTimeSpan = new TimeSpan(Value * TimeSpan.TicksPerMillisecond);

						return VPS7VariableValueTimeOfDay.MakeS7FormatStream(timeOfDayTimeSpan);

					case EVPS7VariableValueDisplayFormat.PointerFormat:
						string resultPointer;

						// Only a successful conversion gets the "P#" prefix; otherwise the DW#16#
						// form is shown.
						if (VPS7PointerHelper.PointerToString(Value, out resultPointer, VPMnemonicManager.ActiveMnemonicId == 1033))
						{
							return "P#" + resultPointer;
						}

						return (ValueAsS7Format);

					default:
						return (ValueAsS7Format);
				}
			}
		}

		public virtual string ValueAsDefaultCall
		{
			get
			{
				return "MD0";
			}
		}

		object IVPValueBase.Value
		{
			get 
			{
				return (Value);
			}

			set 
			{
				// Null is not intercepted here; TryCast returns 0 for it.
				Value = TryCast(value);

				OnPropertyChanged("ValueAsString");
				OnPropertyChanged("ValueAsS7Format");
				OnPropertyChanged("ValueAsDisplayFormat");
			}
		}
		
		#endregion


		#region Public Functions

		public override uint TryCast(object value)
		{
			// The base conversion runs first, and S7ValueException is cleared after it.
			base.TryCast(value);

			S7ValueException = null;

			if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat) &&
				(value is string))
			{
				value = this.FormatBinaryToValue((((string)value)));
			}

			if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.CharFormat) && 
				(value is float))
			{
				uint target;

				// A float in CharFormat keeps its IEEE 754 bit pattern, so 1.0f becomes
				// 0x3F800000.
				byte[] byteArray = BitConverter.GetBytes((float)value);

				target = BitConverter.ToUInt32(byteArray, 0);

				return (target);
			}
			else
			{
				string input;

				if (((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.CharFormat) && 
					((input = value as string) != null)))
				{
					// Up to four characters are packed one byte each into Byte0..Byte3. Characters
					// above 255 make Convert.ToByte throw. Bytes not set here are cleared to zero.
					char[] charArray = input.ToCharArray();

					ByteHelper byteHelper = ByteHelper.Instance;
					byteHelper.Byte0 = 0;
					byteHelper.Byte1 = 0;
					byteHelper.Byte2 = 0;
					byteHelper.Byte3 = 0;

					if (charArray.Length > 0)
					{
						byteHelper.Byte0 = Convert.ToByte(charArray[0]);
					}

					if (charArray.Length > 1)
					{
						byteHelper.Byte1 = Convert.ToByte(charArray[1]);
					}

					if (charArray.Length > 2)
					{
						byteHelper.Byte2 = Convert.ToByte(charArray[2]);
					}

					if (charArray.Length > 3)
					{
						byteHelper.Byte3 = Convert.ToByte(charArray[3]);
					}

					return (byteHelper.UInteger0);
				}
				else
				{
					string input1;

					if ((input1 = value as string) != null)
					{
						float floatValue;

						// A string containing "E" that parses as a float, first in en-US and then
						// in the current culture, is replaced by the float; "1.5E+2" becomes 150.
						if ((input1.ToUpper().Contains("E")) &&
							(Single.TryParse(input1, NumberStyles.Float, CultureInfo.GetCultureInfoByIetfLanguageTag("en-US"), out floatValue) ||
							 Single.TryParse(input1, out floatValue)))
						{
							value = floatValue;
						}

						TimeSpan timeSpanValue;

						// A string containing ":" that parses as a TimeSpan becomes its total
						// milliseconds, so "00:00:01" gives 1000. This test uses the original
						// string and runs after the float test, so a match here wins.
						if ((input1.ToUpper().Contains(":")) && (TimeSpan.TryParse(input1, out timeSpanValue)))
						{
							value = timeSpanValue.TotalMilliseconds;
						}
					}
				}
			}

			if (value != null)
			{
				// Each remaining value, including converted floats and millisecond doubles, goes
				// into CastHexTo as text.
				return (this.CastHexTo<uint>(value.ToString()));
			}

			// Null input ends here as zero.
			return (0U);
		}

		public override uint VerifyValue()
		{
			// Verify whether we edit an simple S7 data type. Only simple datatypes need an 
			// range checking!
			if ((Owner != null) && 
				(Math.Abs(S7DataTypeBaseDefinition.DT_S7_D_WORD.MinValue) < Epsilon) && 
				(Math.Abs(S7DataTypeBaseDefinition.DT_S7_D_WORD.MaxValue) < Epsilon)) 
			{
				UInt32 newDWord;

				if (UInt32.TryParse(InternalValue.ToString(CultureInfo.InvariantCulture), out newDWord))
				{
					// Check for low limit violations.
					if (newDWord < S7DataTypeBaseDefinition.DT_S7_D_WORD.MinValue)
					{
						newDWord = (ushort)S7DataTypeBaseDefinition.DT_S7_D_WORD.MinValue;
					}
					else 
					{
						// Check for upper limit violations.
						if (newDWord > S7DataTypeBaseDefinition.DT_S7_D_WORD.MaxValue)
						{
							newDWord = (ushort)S7DataTypeBaseDefinition.DT_S7_D_WORD.MaxValue;
						}
					}

					return (newDWord);
				}
			}

			// When the guard is false or the parse fails, the stored value is returned unchanged.
			return (InternalValue);
		}

		#endregion


		#region IVPValueBase

		TypeCode IVPValueBase.ValueTypeCode
		{
			get
			{
				return (base.ValueTypeCode);
			}
		}

		EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
		{
			get
			{
				return (base.ValueSubTypeCode);
			}

			set
			{
				base.ValueSubTypeCode = value;
			}
		}

		bool IVPValueBase.HasDataError
		{
			get
			{
				return (base.HasDataError);
			}
		}

		#endregion
	}
	#endregion

	#region VPS7VariableValueUInt16
	/// <summary>
	/// Holds a 16-bit unsigned value, displayed as WORD, signed decimal, two characters, S5TIME,
	/// counter or DATE.
	/// </summary>
	public class VPS7VariableValueUInt16 : VPS7Value<ushort>, IVPS7VariableValue
	{
		#region CTOR

		public VPS7VariableValueUInt16(IVPS7Variable owner) : base(owner, (ushort)(0))
		{
		}

		#endregion


		#region Properties

		public virtual string ValueAsString
		{
			get
			{
				return (Convert.ToString(Value));
			}
		}

		public virtual string ValueAsS7Format
		{
			get
			{
				// Four uppercase hex digits: 300 becomes "W#16#012C".
				return (String.Format("W#16#{0:X4}", Value));
			}
		}

		public virtual string ValueAsDisplayFormat
		{
			get
			{
				switch (ValueDisplayFormat)
				{
					case EVPS7VariableValueDisplayFormat.BinaryFormat:
						{
							return (this.FormatValueToBinary(Convert.ToInt64(Value)));
						}
					case EVPS7VariableValueDisplayFormat.DecimalFormat:
						{
							byte[] byteArray = BitConverter.GetBytes(Value);

							// The bits are read as signed 16-bit, so 65535 shows as -1.
							return String.Format("{0:d}", BitConverter.ToInt16(byteArray, 0));
						}
					case EVPS7VariableValueDisplayFormat.CharFormat:

						if (Value == 0)
						{
							return String.Empty;
						}
						else
						{
							return ("'" + this.CastWordToCharString(Value) + "'");
						}

					case EVPS7VariableValueDisplayFormat.S5TimeFormat:
						// Reversing puts the high byte first on a little-endian machine, so 0x2127
						// gives the bytes 0x21 and 0x27.
						byte[] byteArray1 = BitConverter.GetBytes(Value).Reverse().ToArray();
						// Both nibbles of the high byte and the low nibble of the low byte must be
						// decimal digits: 0x2127 passes, while 0x2A27 falls back to "16#2A27".
						if (((((byteArray1[0] & 0x0F) < 10) && ((byteArray1[0] >> 4 & 0x0F) < 10)) && ((byteArray1[1] & 0x0F) < 10)))
						{
							return ("S5T#" + S7DataTypeBaseDefinition.DT_S5_TIME.ByteToValueString(byteArray1));
						}
						else
						{
							return (String.Format("16#{0:X4}", Value));
						}
					case EVPS7VariableValueDisplayFormat.CounterFormat:
						byte[] byteArray2 = BitConverter.GetBytes(Value).Reverse().ToArray();
						// The digits come from the low nibble of the high byte and both nibbles of
						// the low byte: 0x0123 gives "C#123", while 0x000A fails and shows
						// "16#000A".
						if (((((byteArray2[0] & 0x0F) < 10) && ((byteArray2[1] & 0x0F) < 10)) && ((byteArray2[1] >> 4 & 0x0F) < 10)))
						{
							return (String.Format("C#{0}{1}{2}", (byteArray2[0] & 0x0F), (byteArray2[1] >> 4 & 0x0F), (byteArray2[1] & 0x0F)));
						}
						else
						{
							return (String.Format("16#{0:X4}", Value));
						}

					case EVPS7VariableValueDisplayFormat.DateFormat:
						// Value counts days added to the timestamp base instance, so 0 gives that
						// base date itself.
						return VPS7VariableValueDate.MakeS7FormatStream(VPBaseDateTimestamps.S7TimestampBase90Instance.AddDays(Value));

					default:
						return (ValueAsS7Format);
				}
			}
		}

		public virtual string ValueAsDefaultCall
		{
			get
			{
				return "MW0";
			}
		}

		object IVPValueBase.Value
		{
			get
			{
				return (Value);
			}

			set
			{
				// Null is passed on to TryCast, which returns 0 for it.
				Value = TryCast(value);

				OnPropertyChanged("ValueAsString");
				OnPropertyChanged("ValueAsS7Format");
				OnPropertyChanged("ValueAsDisplayFormat");
			}
		}

		#endregion


		#region Public Functions

		public override ushort TryCast(object value)
		{
			S7ValueException = null;

			if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.BinaryFormat) && 
				(value is string))
			{
				// The binary result is not a string, so it skips the CharFormat branch and reaches
				// CastHexTo as text.
				value = this.FormatBinaryToValue((((string)value)));
			}

			if ((ValueDisplayFormat == EVPS7VariableValueDisplayFormat.CharFormat) && 
				(value is string))
			{
				// Up to two characters are packed into Byte0 and Byte1. Extra characters are
				// ignored, and bytes not set are cleared to zero.
				char[] charArray = value.ToString().ToCharArray();

				// The helper is fetched through Instance rather than created, so both bytes are
				// reset before this use.
				ByteHelper byteHelper = ByteHelper.Instance;
				byteHelper.Byte0 = 0;
				byteHelper.Byte1 = 0;

				if (charArray.Length > 0)
				{
					byteHelper.Byte0 = Convert.ToByte(charArray[0]);
				}

				if (charArray.Length > 1)
				{
					byteHelper.Byte1 = Convert.ToByte(charArray[1]);
				}

				return (byteHelper.UShort0);
			}
			else
			{
				if (value != null)
				{
					// Non-string input in CharFormat, and all input in other formats, is converted
					// by CastHexTo from its text.
					return (this.CastHexTo<ushort>(value.ToString()));
				}
			}

			// Null input ends here as zero.
			return (0);
		}

		public override ushort VerifyValue()
		{
			// Verify whether we edit an simple S7 data type. Only simple datatypes need an 
			// range checking!
			if ((Owner != null) && 
				(Math.Abs(S7DataTypeBaseDefinition.DT_S7_WORD.MinValue) < Epsilon) && 
				(Math.Abs(S7DataTypeBaseDefinition.DT_S7_WORD.MaxValue) < Epsilon)) 
			{
				UInt16 newWord;

				if (UInt16.TryParse(InternalValue.ToString(CultureInfo.InvariantCulture), out newWord))
				{
					// Check for low limit violations.
					if (newWord < S7DataTypeBaseDefinition.DT_S7_WORD.MinValue)
					{
						newWord = (ushort)S7DataTypeBaseDefinition.DT_S7_WORD.MinValue;
					}
					else 
					{
						// Check for upper limit violations.
						if (newWord > S7DataTypeBaseDefinition.DT_S7_WORD.MaxValue)
						{
							newWord = (ushort)S7DataTypeBaseDefinition.DT_S7_WORD.MaxValue;
						}
					}

					return (newWord);
				}
			}

			// When the guard is false or the parse fails, the stored value is returned unchanged.
			return (InternalValue);
		}

		#endregion


		#region IVPValueBase

		/// <summary>
		/// These members forward to the base, as in the other value classes.
		/// </summary>
		TypeCode IVPValueBase.ValueTypeCode
		{
			get
			{
				return (base.ValueTypeCode);
			}
		}

		EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
		{
			get
			{
				return (base.ValueSubTypeCode);
			}

			set
			{
				base.ValueSubTypeCode = value;
			}
		}

		bool IVPValueBase.HasDataError
		{
			get
			{
				return (base.HasDataError);
			}
		}

		#endregion
	}
	#endregion
}
