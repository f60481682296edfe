// Stand-in for the Infragistics XamNumericEditor, written from its callers in this project:
// a text box whose Value is the number typed, kept in the numeric type that Value holds
// (double while it holds none). Text that is no such number leaves Value as it is.
namespace Infragistics.Windows.Editors
{
    using System;
    using System.Globalization;

    public class XamNumericEditor : ValueEditor
    {
        protected override bool TryConvertTextToValue(string text, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(text))
                return true;
            Type type = Value != null ? Value.GetType() : typeof(double);
            try
            {
                value = Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                return false;
            }
        }
    }
}
