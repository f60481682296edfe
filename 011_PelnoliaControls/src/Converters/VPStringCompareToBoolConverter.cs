/*
 * Reports whether the bound value's string equals the parameter's string, honouring IgnoreCase. On
 * the way back, it writes the parameter into the source only when the target is true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace Pelnolia.Controls.Converters
{
    /// <summary>
    /// Converter that compares a string (value) with a string (parameter) and returns a bool.
    /// IgnoreCase indicates if character case matters.
    /// </summary>
    public class VPStringCompareToBoolConverter : IValueConverter
    {
        public bool IgnoreCase
        {
            get; set;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both sides go through ToString, and string.Compare treats two nulls as equal, so a
            // null value matches a null parameter. With IgnoreCase, "abc" matches "ABC".
            var compare = string.Compare(value == null ? null : value.ToString(),
                parameter == null ? null : parameter.ToString(), IgnoreCase);

            return compare == 0 ? true : false;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // False or null returns Binding.DoNothing, which leaves the source unchanged.
            if ((value as bool?) != true)
            {
                return System.Windows.Data.Binding.DoNothing;
            }
            string parameterAsString = System.Convert.ToString(parameter);
            // The parameter text is converted to the source type by its TypeConverter, for example
            // an enum member name to that member. A failed conversion returns UnsetValue instead
            // of throwing.
            TypeConverter typeConverter = TypeDescriptor.GetConverter(targetType);

            try
            {
                return typeConverter.ConvertFrom(parameterAsString);
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
