/*
 * Converts parameter value strings in both directions; a write-only parameter string configures
 * the conversion.
 */
using System;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7ParameterValueConverter
    {
        string ConverterParameter { set; }

        string Convert(string value);

        string ConvertBack(string value);
    }
}
