using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.Communication.Types.Language;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Types.ParameterTypes
{
    /// <summary>
    /// Generische Basisklasse für verwaltete Daten der Klasse.
    /// </summary>
    public abstract class VPParam<T> : IVPParam
    {
        /// <summary>
        /// Typcode des Wertes
        /// </summary>
        public abstract TypeCode ValueTypeCode { get; }

        /// <summary>
        /// Konvertiert ein beliebiges Objekt in den erwarteten Typ.
        /// </summary>
        public abstract T TryCast(Object value);

        #region IVPParam
        /// <summary>
        ///<inheritdoc />
        /// </summary>
        public Object Value { get; set; } = null;

        /// <summary>
        /// Ermittelt/Legt ein Artverzeichnis eines Wertes fest
        /// </summary>
        public virtual EVPValueBaseSubTypes ValueSubTypeCode => EVPValueBaseSubTypes.SystemType;

        /// <summary>
        /// Throws NullReferenceException while no value has been set, because Value starts out as
        /// null.
        /// </summary>
        public virtual Type ValueType => this.Value.GetType();

        /// <summary>
        /// Fehlercode 
        /// </summary>
        public virtual int ErrorCode { get; set; } = 0;

        /// <summary>
        /// Liegt ein Datenfehler vor?
        /// </summary>
        public bool HasDataError => ErrorCode != 0;

        /// <summary>
        /// die Fehlerbeschreibung
        /// </summary>
        public virtual string DataError
        {
            get
            {
                // -3, which SetValue sets for any other exception, has no text here and gives an
                // empty string, although HasDataError is still true.
                switch (ErrorCode)
                {
                    case -1:
                        return VPCommunicationTypesLanguageManager.Instance.GetText(100032162, "@Das übergebene Value war im falschen Format.");
                    case -2:
                        return VPCommunicationTypesLanguageManager.Instance.GetText(100032163, "@Das Argument war fehlerhaft.");
                    case -4:
                        return VPCommunicationTypesLanguageManager.Instance.GetText(100032164, "@Der übergebene Wert is ungültig.");
                    default:
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// Prüft auf inneren Typ
        /// </summary>
        public virtual bool EqualsType(TypeCode target)
        {
            return false;
        }

        /// <summary>
        /// Setzt den inneren Wert
        /// </summary>
        public virtual bool SetValue(Object value)
        {
            // Null is rejected before TryCast runs, so the null fallbacks in the subclasses are
            // never used through this method.
            if (value == null)
            {
                ErrorCode = -4;
                return false;
            }

            // ErrorCode is reset on success, so an earlier failure does not show after a later
            // successful set.
            try
            {
                Value = TryCast(value);
                ErrorCode = 0;
                return true;
            }
            catch (FormatException)
            {
                // A FormatException is caught before the ArgumentException clause; the order
                // matters because more specific catches must come first.
                ErrorCode = -1;
                return false;
            }
            catch (ArgumentException)
            {
                // ArgumentNullException and other subclasses of ArgumentException also end here.
                ErrorCode = -2;
                return false;
            }
            catch (Exception)
            {
                // Casts that fail and overflows fall through to here, because neither derives from
                // the two exceptions caught above.
                ErrorCode = -3;
                return false;
            }
        }

        /// <summary>
        /// Gibt einen Wert als Objekt zurück.
        /// </summary>
        public virtual Object GetValue()
        {
            return this.Value;
        }

        /// <summary>
        /// Gibt einen Wert eines Byte-Spektrums als String zurück.
        /// </summary>
        public virtual string GetValueAsString()
        {
            // A null value gives an empty string.
            return Convert.ToString(this.GetValue());
        }
        #endregion
    }
}
