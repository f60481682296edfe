/*
 * Stores one 16-bit word that can be set from arbitrary objects and read or written as two bytes.
 * Setting Value through IVPValueBase goes through TryCast. When conversion fails, TryCast stores
 * the exception in VAPValueException instead of throwing and keeps the current value.
 * ValueAsByteArray emits HiByte(Value) then LoByte(Value). ValueFromByteArray writes arr[0] to
 * Byte1 and arr[1] to Byte0 of the shared ByteHelper.Instance and reads UShort0 back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ValueDefinitions
{
    /// <summary>
    /// Die Klasse dient zum Ablegen eines ACP Words mit definierten QVZ und Status
    /// </summary>
    public class VAPWord : VAPValueContent<UInt16> , IVPValueContent, IVPValueBase
    {
        /// <summary>
        /// Ctor von VAPWord
        /// </summary>
        public VAPWord() : base(0)
        {
            
        }

        /// <summary>
        /// <see cref="IVPValueBase" />
        /// </summary>
        object IVPValueBase.Value
        {
            get => this.Value;
            set
            {
               
                // Null resets the word to 0, unlike a failed conversion, which leaves it
                // unchanged.
                if(value == null)
                {
                    Value = 0;
                    return;
                }
                // If TryCast fails, it returns the current Value, so an input like "abc" changes
                // nothing except setting VAPValueException.
                Value = TryCast(value);
            }
        }

        /// <summary>
        /// <see cref="IVPValueBase"/>
        /// </summary>
        public string ValueAsString => (System.Convert.ToString(this.Value));

        /// <summary>
        /// <see cref="IVPValueBase"/>
        /// </summary>
        public ushort ByteLength => 2;

        /// <summary>
        /// <see cref="IVPValueBase"/>
        /// </summary>
        public byte[] ValueAsByteArray => new byte[]{ ByteHelper.Instance.HiByte(Value), ByteHelper.Instance.LoByte(Value)};

        /// <summary>
        /// <see cref="IVPValueBase"/>
        /// </summary>
        public void ValueFromByteArray(byte[] arr)
        {
            // Arrays shorter than two bytes are ignored and Value keeps its old content; bytes
            // after the second are never read.
            if(arr == null || arr.Count() < 2)
            {
                return;
            }
            // The index order is reversed (arr[0] into Byte1), mirroring ValueAsByteArray, which
            // puts HiByte first.
            ByteHelper.Instance.Byte1 = arr[0];
            ByteHelper.Instance.Byte0 = arr[1];

            // UShort0 is read only after both bytes are written, so it reflects exactly the two
            // bytes given.
            this.Value = ByteHelper.Instance.UShort0;
        }

        /// <summary>
        /// <see cref="IVPValueBase"/>
        /// </summary>
        public override UInt16 TryCast(object value)
        {
            // Cleared first so a stale exception from an earlier failed call does not outlive a
            // later successful conversion.
            VAPValueException = null;
            try
            {
                if (value != null)
                {
                    // Numbers and numeric strings convert: 42 or "42" give 42. 70000 or -1 throw
                    // OverflowException, "abc" throws FormatException, and a non-IConvertible
                    // object throws InvalidCastException.
                    var convert = System.Convert.ChangeType(value, TypeCode.UInt16);
                    if (convert != null)
                    {
                        return (UInt16)convert;
                    }
                }
            }
            catch (InvalidCastException e)
            {
                // A new exception of the same type is stored, carrying only the message and not
                // the original stack trace.
                VAPValueException = new InvalidCastException(e.Message);
            }
            catch (FormatException e)
            {
                VAPValueException = new FormatException(e.Message);
            }
            catch (OverflowException e)
            {
                VAPValueException = new OverflowException(e.Message);
            }
            catch (ArgumentException e)
            {
                VAPValueException = new ArgumentException(e.Message);
            }

            // Reached on failure or null input; returning the current Value makes the assignment
            // that called TryCast a no-op.
            return Value;
        }

        /// <summary>
        /// <see cref="IVPValueBase.ValueTypeCode"/>
        /// </summary>
        TypeCode IVPValueBase.ValueTypeCode => ValueTypeCode;

        /// <inheritdoc cref="IVPValueBase.ValueSubTypeCode" />
        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode { get => ValueSubTypeCode;
            set => base.ValueSubTypeCode = value; }

        /// <summary>
        /// <see cref="IVPValueBase"/>
        /// </summary>
        bool IVPValueBase.HasDataError => this.HasDataError;
    }
}
