/*
 * Negates a bool for bindings.
 */
using System;
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.Converters
{
	public class InvertBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var source = value as bool?;

			// Anything that is not a bool, including null, is returned unchanged rather than
			// converted.
			return source.HasValue ? !source.Value : value;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
