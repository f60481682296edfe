// Stand-in (ActiproSoftware shared library), written from its callers in this project:
// shows a fraction as a percentage (0.25 as 25) and reads it back.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ActiproSoftware.Windows.Data {
	public class PercentageConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value == null || !double.TryParse(System.Convert.ToString(value, culture), NumberStyles.Float, culture, out double fraction)) return DependencyProperty.UnsetValue;
			double percent = fraction * 100;
			return targetType == typeof(string) ? percent.ToString(culture) : (object)percent;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value == null || !double.TryParse(System.Convert.ToString(value, culture).TrimEnd('%', ' '), NumberStyles.Float, culture, out double percent)) return DependencyProperty.UnsetValue;
			return percent / 100;
		}
	}
}
