/*
 * Converts integer device values to physical values and back by proportional scaling against the
 * device maximum and the analog maximum. The endpoints and zero are handled exactly.
 * ConverterParameter must be assigned first, because its setter parses the semicolon fields into
 * the scaling state that both methods read. Convert returns its input unchanged while no parameter
 * is set.
 */
using System;
using System.Globalization;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    /// <summary>
    /// Converter for parameter values depending on measure mode selection.
    /// 
    /// The parameter is a semicolon separated string of the following values:
    /// "analog_min;analog_max;device_min;device_max;[device_absolute_min];[device_absolute_max];[rounding_digits]"
    /// The rounding_digits are optional and default to 3 for backward compatibility.
    /// </summary>
    public class VPS7ParameterValueMeasureModeConverter : IVPS7ParameterValueConverter
    {
        private string _convertParameters;
        private double _analogMin;
        private double _analogMax;
        private int _deviceMin;
        private int _deviceMax;
        private int _deviceAbsoluteMin;
        private int _deviceAbsoluteMax;
        private int _deviceRoundingDigits;

        private const int DefaultRoundingDigits = 3;
        private const double Epsilon = 0.001;

        /// <summary>
        /// The parameter value.
        /// </summary>
        public string ConverterParameter
        {
            get { return _convertParameters; }
            set
            {
                _convertParameters = value;
                // Read the parameter value
                var parameters = value.Split(';');
                _analogMin = double.Parse(parameters[0], CultureInfo.InvariantCulture);
                _analogMax = double.Parse(parameters[1], CultureInfo.InvariantCulture);
                // The analog bounds are parsed with the invariant culture, but the device fields
                // use the current culture.
                _deviceMin = int.Parse(parameters[2]);
                _deviceMax = int.Parse(parameters[3]);
                // With exactly five fields, reading the sixth throws. Without these fields the
                // absolute bounds keep their earlier values, which are 0 on a new instance.
                if (parameters.Length > 4)
                {
                    _deviceAbsoluteMin = int.Parse(parameters[4]);
                    _deviceAbsoluteMax = int.Parse(parameters[5]);
                }
                _deviceRoundingDigits = parameters.Length > 6 ? int.Parse(parameters[6]) : DefaultRoundingDigits;
            }
        }

        public IFormatProvider FormatProvider { get; set; }

        /// <summary>
        /// Converter method to convert from the device to the physical value.
        /// </summary>
        public string Convert(string value)
        {
            if (string.IsNullOrEmpty(_convertParameters))
            {
                return value;
            }

            // A non-integer value throws rather than returning a fallback.
            var deviceValue = int.Parse(value);
            if (deviceValue == _deviceMin)
            {
                return _analogMin.ToString(FormatProvider);
            }
            if (deviceValue == _deviceMax)
            {
                return _analogMax.ToString(FormatProvider);
            }
            if (deviceValue == 0)
            {
                return "0";
            }
            // Values inside the absolute range but outside the regular device range convert to an
            // empty string. Both ends of the absolute range are inclusive; the regular min and max
            // are exclusive.
            if (deviceValue >= _deviceAbsoluteMin && deviceValue < _deviceMin || deviceValue <= _deviceAbsoluteMax && deviceValue > _deviceMax)
            {
                return "";
            }
            // Only the maxima set the scale, so the mapping passes through zero. For example,
            // analogMax 10, deviceMax 1000 and device 250 give 250*10/1000 = 2.5.
            var analogValue = Math.Round((deviceValue * _analogMax) / _deviceMax, _deviceRoundingDigits);

            return analogValue.ToString(FormatProvider);
        }

        /// <summary>
        /// Converter method to convert from the physical to the device value.
        /// </summary>
        public string ConvertBack(string value)
        {
            // Text that cannot be parsed as a number becomes "0".
            if (!double.TryParse(value, NumberStyles.Float, FormatProvider, out double analogValue))
            {
                return "0";
            }

            // Any value below the analog minimum, and not just values near it, maps to the device
            // minimum. Likewise, any value above the maximum maps to the device maximum below.
            if (analogValue - _analogMin < Epsilon)
            {
                return _deviceMin.ToString(FormatProvider);
            }
            if (_analogMax - analogValue < Epsilon)
            {
                return _deviceMax.ToString(FormatProvider);
            }
            if (Math.Abs(analogValue - 0) < Epsilon)
            {
                return "0";
            }

            // With analogMax 10 and deviceMax 1000, the value 2.5 gives 1000*2.5/10 = 250.
            // Math.Round rounds midpoints to even.
            var deviceValue = Math.Round((_deviceMax * analogValue) / _analogMax);
            return deviceValue.ToString(FormatProvider);
        }
    }
}
