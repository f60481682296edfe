using System;
using System.Diagnostics.CodeAnalysis;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Implementiert die Datentypfunktionalitäten des Datentypes VPS7.S7.STRING
    /// </summary>
    public class VPS7VariableValueString : VPS7Value<string>, IVPS7VariableValue
    {
        /// <summary>
        /// Der Konstruktor der Klasse Datentyp.
        /// </summary>
        /// <param name="owner"> Die Variable des SPS-Systems (VPS7Variable) </param>
        public VPS7VariableValueString(IVPS7Variable owner) : base(owner, string.Empty)
        {
        }

        /// <summary>
        /// Gibt den Sicherungswert des Objektes als String zurück.
        /// </summary>
        public string ValueAsString => Value;

        /// <summary>
        /// Gibt den Sicherungswert des Objektes als String im VPS7-Format
        /// (Kennung#Wert) zurück.
        /// </summary>
        public string ValueAsS7Format
        {
            get
            {
                // Reading this property writes the value back through VerifyValue, so a getter can
                // change the stored string.
                Value = VerifyValue();
                // An empty or all-blank value is written as '$00', the S7 notation for an empty
                // string.
                return $@"'{(string.IsNullOrWhiteSpace(ValueAsString) ? @"$00" : ValueAsString)}'";
            }
        }

        /// <summary>
        /// Gibt den Sicherungswert als String im vom der VPS7-Benutzer ausgewählten Format zurück.
        /// </summary>
        public string ValueAsDisplayFormat => ValueAsS7Format;

        /// <summary>
        /// Gibt die typische Verwendung des Datentypes zurück.
        /// </summary>
        public string ValueAsDefaultCall => ValueAsS7Format;

        /// <summary>
        /// Gets or sets the value as a generic VPValueBase object.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
        object IVPValueBase.Value
        {
            get => Value;
            set
            {
                // Values of another type code are ignored silently; nothing changes and no
                // notification is raised.
                if (EqualsType(Convert.GetTypeCode(value)))
                {
                    Value = (string)Convert.ChangeType(value, TypeCode.String);
                    OnPropertyChanged(nameof(ValueAsString));
                    OnPropertyChanged(nameof(ValueAsS7Format));
                    OnPropertyChanged(nameof(ValueAsDisplayFormat));
                }
            } // Set
        }

        /// <summary>
        /// Verifies that the value being carried is of a valid type.
        /// </summary>
        /// <returns></returns>
        public override string VerifyValue()
        {
            // Value is not checked for null before Replace is called on it.
            var sValue = Value;

            // The string does not allow newlines
            sValue = sValue.Replace(Environment.NewLine, " ");

            if (Owner != null && !string.IsNullOrEmpty(sValue))
            {
                // The literal empty forms '' and $00 are stored as an empty string.
                if (Equals(sValue, "''") || Equals(sValue, "$00"))
                    return string.Empty;

                // Control characters become S7 escape sequences; $00 is replaced first so that its
                // own output is not escaped again.
                sValue = sValue.Replace("\0", "$00").Replace("\t", "$T").Replace("\n", "$N").Replace("\r", "$R");

                // Removing trailing computer terminators
                if (sValue.LastIndexOf("$00", StringComparison.Ordinal) > 1)
                    sValue = sValue.Replace("$00", "");

                // The capacity comes from the element type if there is one, otherwise from the
                // type itself. The offset added here leaves room for the extra characters the
                // escape sequences take.
                var len = (int)(((IVPAddressOwner)Owner).DataType.OfType?.Capacity
                          ?? ((IVPAddressOwner)Owner).DataType.Capacity) + this.GetControlSequenceOffsetOfString(sValue);
                if (len < sValue.Length && len <= sValue.Length)
                {
                    // The cut is taken from the escaped sValue, so the escaping and newline
                    // handling above are kept when the text is shortened.
                    sValue = sValue.Substring(0, len);
                }

                return sValue;
            }

            return sValue;
        }

        #region IVPValueBase

        TypeCode IVPValueBase.ValueTypeCode => base.ValueTypeCode;

        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
        {
            get => base.ValueSubTypeCode;
            set => base.ValueSubTypeCode = value;
        }

        bool IVPValueBase.HasDataError => base.HasDataError;

        #endregion
    }
}
