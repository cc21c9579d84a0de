/*
 * Turns a DateTimeOffset into local-time text for bindings. It also offers a helper that counts
 * the minutes elapsed from a timestamp to now.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.Converters
{
	public class DateTimeOffsetConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var dtOffset = value as DateTimeOffset?;
			if (dtOffset == null) return string.Empty;
			// MinValue is shown as "0" instead of being converted to local time.
			if (dtOffset == DateTimeOffset.MinValue) return "0";

			// A string parameter is used as the format; otherwise the culture's default format
			// applies. One leading zero is dropped, e.g. "09:15" gives "9:15" and "00:30" "0:30".
			var format = parameter as string;
			if (format == null)
				return Regex.Replace(dtOffset.Value.ToLocalTime().ToString(System.Globalization.CultureInfo.CurrentCulture), "^0(?=\\d)", "");
			else
				return Regex.Replace(dtOffset.Value.ToLocalTime().ToString(format, System.Globalization.CultureInfo.CurrentCulture), "^0(?=\\d)", "");
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public static double CalculateElapsedMinutes(DateTimeOffset dateTimeOffset, bool round = true)
		{
			var now = new DateTimeOffset(DateTime.Now);
			var elapsed = now - dateTimeOffset;
			// Rebuilding the span from days, hours, minutes and seconds drops the milliseconds.
			// Example: 62 min 40.7 s elapsed gives 62.67 minutes, which rounds to 63. A future
			// timestamp gives a negative count.
			var elapsedMin = new TimeSpan(elapsed.Days, elapsed.Hours, elapsed.Minutes, elapsed.Seconds);

			if (round) return Math.Round(elapsedMin.TotalMinutes, 0);
			else return elapsedMin.TotalMinutes;
		}
	}
}
