using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ValueDefinitions
{
    /// <summary>
    /// Single character carried as one byte.
    /// </summary>
    public class VAPChar : VAPValueContent<Char>, IVPValueContent, IVPValueBase
    {
        public VAPChar() : base('\0')
        {
        }

        #region IVPValueBase Member

        object IVPValueBase.Value
        {
            get { return Value; }
            set
            {
                // A null input resets the value to the '\0' character.
                if (value == null)
                {
                    Value = '\0';
                    return;
                }
                Value = TryCast(value);
            }
        }

        #endregion

        #region IVPValueContent Member

        public string ValueAsString
        {
            get { return Convert.ToString(Value); }
        }

        public ushort ByteLength
        {
            get { return 1; }
        }

        public byte[] ValueAsByteArray
        {
            get { return new[] {(byte) Value}; }
        }

        public void ValueFromByteArray(byte[] arr)
        {
            if (arr == null || arr.Length < 1) return;
            // Each byte maps directly to the character code 0 to 255, with no text encoding
            // applied.
            Value = (char) arr[0];
        }

        #region IVPValueBase Member

        /// <summary>
        /// Failures are recorded in VAPValueException instead of being thrown, and the current
        /// value is returned.
        /// </summary>
        public override char TryCast(object value)
        {
            VAPValueException = null;
            try
            {
                if (value == null) return Value;
                var returnValue = Convert.ChangeType(value, TypeCode.Char);
                if (returnValue != null) return (Char) returnValue;
            }
            catch (InvalidCastException exception)
            {
                VAPValueException = new InvalidCastException(exception.Message);
            }
            catch (FormatException exception)
            {
                VAPValueException = new FormatException(exception.Message);
            }
            catch (OverflowException exception)
            {
                VAPValueException = new OverflowException(exception.Message);
            }
            catch (ArgumentException exception)
            {
                VAPValueException = new ArgumentException(exception.Message);
            }
            return Value;
        }


        TypeCode IVPValueBase.ValueTypeCode
        {
            get { return base.ValueTypeCode; }
        }

        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
        {
            get { return base.ValueSubTypeCode; }
            set { base.ValueSubTypeCode = value; }
        }

        bool IVPValueBase.HasDataError
        {
            get { return base.HasDataError; }
        }

        #endregion

        #endregion
    }
}
