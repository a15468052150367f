using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PelnoDor.Infrastructure
{
	/// <summary>
	/// Converter that transforms the value <see cref="bool"/> into <see cref="Visibility"/>
	/// </summary>
	public class BooleanToHiddenConverter : IValueConverter
	{
		/// <summary>
		/// Converts a value
		/// </summary>
		/// <param name="value">The data to be sent to target</param>
		/// <param name="targetType">The type of the target property</param>
		/// <param name="parameter">Parameters</param>
		/// <param name="culture">The culture to use</param>
		/// <returns>A converted value.</returns>
		public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			// Null or non-Boolean input returns null instead of throwing, and the binding handles
			// the missing value.
			if (ReferenceEquals(value, null))
				return null;
			if (!(value is Boolean))
				return null;
			Boolean b = (Boolean)value;
			// False maps to Hidden, not Collapsed, so the element keeps its layout space.
			return b ? Visibility.Visible : Visibility.Hidden;
		}

		/// <summary>
		/// Needed for <see cref="IValueConverter"/> interface only. Throws exception.
		/// </summary>
		public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
