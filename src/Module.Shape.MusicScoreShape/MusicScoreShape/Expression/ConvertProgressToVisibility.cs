/*
 * Converter that turns a float progress value into a bool: true while the value is neither 0 nor
 * 100, false at either end.
 */
namespace DalviTra
{
	using System;
	using System.Windows;
	using System.Windows.Data;
	using System.Globalization;

	[ValueConversion(typeof(float), typeof(bool))]

	public class ConvertProgressToVisibility : IValueConverter
	{
		public object Convert(object value, Type targetType,object parameter, CultureInfo culture)
		{
			// The value must be a boxed float, because the unboxing cast fails for a boxed double
			// or int. For example, 50 gives true, and 0 or 100 gives false.
			return ((float)value != 100f && (float)value != 0f);
		}

		public object ConvertBack(object value, Type targetType,object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
