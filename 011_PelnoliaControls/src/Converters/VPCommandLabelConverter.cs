/*
 * Turns an IVPCommandTitle into its display label. Null gives null and other objects pass
 * unchanged. A title without a label gives an empty string, and CaptionId -10 gives "-". Any other
 * id is looked up in the global language manager and passed through the
 * StringWithoutMnemonicsConverter. ConvertBack returns the value as is.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Infragistics.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Controls.Converters
{
    /// <summary>
    /// Converter for URCommand ressource access.
    /// </summary>
    public class VPCommandLabelConverter : IValueConverter
    {
        private readonly StringWithoutMnemonicsConverter _stringConverter = new StringWithoutMnemonicsConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (!(value is IVPCommandTitle commandTitle))
            {
                return value;
            }

            // HasLabel is checked before the id, so an unlabelled title yields an empty string
            // even when its CaptionId is -10.
            if (!commandTitle.HasLabel)
            {
                return string.Empty;
            }
            if (commandTitle.CaptionId == -10)
            {
                return "-";
            }
            return _stringConverter.Convert(VPGlobalLanguageManager.Instance.GetText(commandTitle.CaptionId), null, null, null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
