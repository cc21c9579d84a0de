/*
 * Makes a view visible only for a stack of more than one event.
 */
using System;
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.Converters
{
    public class EventStackToVisibleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed int; 1 gives false and 2 gives true.
			return (int)value > 1;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
