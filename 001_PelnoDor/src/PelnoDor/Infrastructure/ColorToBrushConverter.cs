using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PelnoDor.Infrastructure
{
	/// <summary>
	/// Converter that paints a <see cref="Color"/> as a brush; no colour gives no brush.
	/// </summary>
	public class ColorToBrushConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is Color ? new SolidColorBrush((Color)value) : null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
