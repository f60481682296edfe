using System;
using System.Globalization;
using System.Windows.Data;

namespace Pelnolia.Controls.Converters
{
    public class VPPaddingConverter : IValueConverter
    {
        /// <summary>
        /// The default width 0 means no padding. The defaults are a space filler and right
        /// alignment.
        /// </summary>
        public VPPaddingConverter()
            : base()
        {
            this.TotalWidth = 0;
            this.PaddingChar = ' ';
            this.PadLeft = true;
        }

        /// <summary>
        /// Gets or sets the width of the string after padding.
        /// </summary>
        public uint TotalWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the padding character.
        /// </summary>
        public char PaddingChar
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating if padding is done
        /// on the left (value is true) or right (value is false) side.
        /// </summary>
        public bool PadLeft
        {
            get;
            set;
        }

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Convert.ToString returns an empty string for null. The ?? also covers a ToString
            // override that returns null.
            string result = System.Convert.ToString(value) ?? string.Empty;

            if (!this.PadLeft)
            {
                // Padding never truncates. A string already at or beyond TotalWidth comes back
                // unchanged, e.g. "12345" with width 3 stays "12345".
                return result.PadRight((int)this.TotalWidth, this.PaddingChar);
            }
            else
            {
                return result.PadLeft((int)this.TotalWidth, this.PaddingChar);
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
