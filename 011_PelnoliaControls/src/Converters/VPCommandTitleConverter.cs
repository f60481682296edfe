/*
 * Turns an IVPCommandTitle into its caption text. Unlike the label converter it has no HasLabel
 * check, and it returns the title's own Caption string when CaptionId is -1. Null gives null and
 * non-title objects pass unchanged. ConvertBack returns the value as is.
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
    public class VPCommandTitleConverter : IValueConverter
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

            // With CaptionId -1 but a null or empty Caption, control falls through to the language
            // lookup below with id -1.
            if (commandTitle.CaptionId == -1 && !string.IsNullOrEmpty(commandTitle.Caption))
            {
                return commandTitle.Caption;
            }
            if (commandTitle.CaptionId == -10)
            {
                return "-";
            }
            // Parameter and culture are not forwarded; the mnemonics converter gets nulls for
            // them.
            return _stringConverter.Convert(VPGlobalLanguageManager.Instance.GetText(commandTitle.CaptionId), null, null, null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
