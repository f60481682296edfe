// Stand-in for the Infragistics StringWithoutMnemonicsConverter, written from its callers in this
// project: removes the access-key marks from a caption, so "_Open" shows as "Open" and a doubled
// "__" as one "_".
namespace Infragistics.Windows.Controls
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Windows.Data;

    public class StringWithoutMnemonicsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (text == null)
                return value;
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '_')
                {
                    if (i + 1 < text.Length && text[i + 1] == '_')
                        result.Append(text[++i]);
                    continue;
                }
                result.Append(text[i]);
            }
            return result.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
