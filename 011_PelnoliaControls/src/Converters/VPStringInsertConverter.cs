using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Pelnolia.Controls.Converters
{
    /// <summary>
    /// Converter that can be used to insert a string to a string.
    /// </summary>
    public class VPStringInsertConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the start index.
        /// The default value is 0 which equals start at the begining.
        /// </summary>
        public int StartIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the interval which will accour the insertion.
        /// </summary>
        public int? Interval
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the string which should be inserted.
        /// </summary>
        public string TextToInsert
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if the interval can match the end of the string.
        /// </summary>
        public bool IntervalCanMatchEndOfString
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public VPStringInsertConverter()
        {
            this.StartIndex = 0;
            this.IntervalCanMatchEndOfString = false;
        }

        /// <summary>
        /// Inserts the string defined in TextToInsert.
        /// </summary>
        /// <param name="value">The string to change.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>String wiht inserted string.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With nothing to insert or no value, the input is returned as it is, not converted to
            // a string.
            if (string.IsNullOrEmpty(this.TextToInsert) || value == null)
            {
                return value;
            }

            var sb = new StringBuilder();

            string result = value.ToString();
            int i = 0;
            // Worked example with "ABCDEF", StartIndex 2, Interval 2 and "-" gives "AB-CD-EF".
            // Without Interval the step is length + 1, so only one insertion is made at
            // StartIndex, e.g. "AB-CDEF". A StartIndex beyond the length inserts nothing.
            for (int iStep = StartIndex; true; iStep = iStep + (this.Interval ?? result.Length + 1))
            {
                // Math.Min clamps the last chunk to the string end, so the remaining tail is
                // copied before the loop stops.
                sb.Append(result.Substring(i, Math.Min(iStep, result.Length) - i));
                if (iStep > result.Length)
                {
                    break;
                }
                // An interval landing exactly on the end adds no trailing insertion unless
                // IntervalCanMatchEndOfString is set, which turns "AB-CD-EF" into "AB-CD-EF-".
                // Without Interval, a StartIndex equal to the length still appends the text at the
                // end.
                if ((iStep == result.Length) && ((Interval != null) && (!IntervalCanMatchEndOfString)))
                {
                    break;
                }
                sb.Append(this.TextToInsert);
                i = iStep;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
