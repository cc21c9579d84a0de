/*
 * Shows a single string from a LocalizedText translation set, taking its first entry whatever the
 * language.
 */
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Model.Backend;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.Converters
{
	public class LocalizedTextToStringConverter : IValueConverter
	{
		private static readonly ILogger Logger = LogManager.GetLogger<LocalizedTextToStringConverter>();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var dic = value as LocalizedText;
			// Null, or a value of another type, gives an empty string.
			if (dic == null) return string.Empty;

			// 0 entries give "-" and 1 entry gives that entry's value. More than 1 logs a warning
			// and still uses the first entry in enumeration order.
			if (dic.Count == 0) return "-"; // no description available
			else if (dic.Count == 1) return dic.First().Value; // description available in 1 language only
			else if (dic.Count > 1)
			{
				Logger.Warning("received more than one translation - taking the first available");
				return dic.First().Value; // description available in more than 1 language
			}
			else return string.Empty;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

	}
}
