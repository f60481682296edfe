using System;
using System.Globalization;
using System.Windows.Data;

namespace Pelnolia.Controls.Converters
{
    ///<summary>
    /// Converts a long into the according base numeral.
    /// Only indended for numbers up to int32 (value converter needs to be set to long)
    ///</summary>
    public class VPNumberToNumerativeConverter : IValueConverter
    {
        ///<summary>
        /// Describes the numerative system
        ///</summary>
        public enum EVPNumerative
        {
            /// <summary>
            /// These values are passed straight to Convert.ToString as the radix, which accepts
            /// only 2, 8, 10 and 16.
            /// </summary>
            Bin = 2,
            Oct = 8,
            Dec = 10,
            Hex = 16
        }

        ///<summary>
        /// Defines if the value is presented as upper oder lower case characters
        ///</summary>
        public enum EVPCharacterCasing
        {
            UpperCase,
            LowerCase
        }

        public VPNumberToNumerativeConverter()
            : base()
        {
            // Defaults are binary and upper case.
            _numerative = EVPNumerative.Bin;
            _characterCasing = EVPCharacterCasing.UpperCase;
        }

        public EVPNumerative Numerative
        {
            get { return _numerative; }
            set { _numerative = value; }
        }

        public EVPCharacterCasing CharacterCasing
        {
            get { return _characterCasing; }
            set { _characterCasing = value; }
        }

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // ToInt64 accepts any convertible number or numeric string. Negative numbers come out
            // as 64-bit two's complement except in decimal, e.g. -1 in Hex gives sixteen Fs, and
            // in Dec gives "-1".
            string result = System.Convert.ToString(System.Convert.ToInt64(value), (int)_numerative);

            // Casing only changes the hex digits a to f.
            return _characterCasing == EVPCharacterCasing.LowerCase ?
                result.ToLowerInvariant() : result.ToUpperInvariant();
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private EVPNumerative _numerative;
        private EVPCharacterCasing _characterCasing;
    }
}
