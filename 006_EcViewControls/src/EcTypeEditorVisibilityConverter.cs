/*
 * Holds two WPF value converters that read an EcTypeEditorItemValue for the per-kind editors, with
 * the converter parameter naming the kind each editor handles. EcTypeEditorVisibilityConverter
 * shows an editor only when the value's kind matches. EcTypeEditorItemTypeConverter hands that
 * editor the parsed value and wraps edits back into a new item value of its kind.
 */
namespace EcViewControls
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class EcTypeEditorVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing or non-string parameter throws ArgumentNullException in both cases.
            if (parameter == null || parameter.GetType() != typeof(string))
                throw new ArgumentNullException();
            if (value == null)
                return Visibility.Hidden;

            // An exact type test, so an instance of a subclass falls through to Hidden.
            if (value.GetType() == typeof(EcTypeEditorItemValue))
            {
                string type = (string)parameter;
                var ecvalue = value as EcTypeEditorItemValue;
                if (ecvalue != null)
                    return ecvalue.IsControlVisible(type);
            }
            return Visibility.Hidden;
        }

        /// <summary>
        /// Always throws, so a binding through this converter can only flow one way.
        /// </summary>
        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class EcTypeEditorItemTypeConverter : IValueConverter
    {
        public object Convert(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null || parameter.GetType() != typeof(string))
                throw new ArgumentNullException();
            if (value == null)
                return null;

            var ecvalue = value as EcTypeEditorItemValue;
            if (ecvalue != null && ecvalue.Type != null)
            {
                string type = (string)parameter;
                if (type != null)
                {
                    // For example, Type "long" with Value "42" gives a boxed long 42 for parameter
                    // "long", and null for parameter "double".
                    if (ecvalue.Type.Equals(type))
                        return ecvalue.GetValue();
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps the edited value with the parameter as its kind. A null value throws. A bool list
        /// index is stored as its text, so index 0 gives "True" and 1 gives "False".
        /// </summary>
        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null || parameter.GetType() != typeof(string))
                throw new ArgumentNullException();
            if ((string)parameter == "bool" && value is int)
                value = ((int)value == 0).ToString();
            // The constructor keeps string input as is and turns any other value into its ToString
            // text.
            return new EcTypeEditorItemValue((string)parameter, value);
        }
    }
}
