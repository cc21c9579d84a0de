using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Java.Util;
using Xamarin.Forms;

[assembly: Dependency(typeof(Renravan.FastSupport.Apps.Droid.Dependencies.Localize))]

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    /// <summary>
    /// Maps the Android display locale to a .NET CultureInfo. Every input, including one that
    /// fails, is cached under its Android name, so the fallback chain runs once per locale.
    /// </summary>
    class Localize : ILocalize
    {
        /// <summary>
        /// The cache is a static Dictionary without locking.
        /// </summary>
        private static readonly Dictionary<String, CultureInfo> _CultureInfoCache = new Dictionary<string, CultureInfo>();

        public CultureInfo GetCurrentCultureInfo()
        {
            string androidLocale = "en";
            // The Android locale name language_COUNTRY becomes the .NET form language-COUNTRY.
            // AndroidToDotnetLanguage then rewrites the few names listed in it.
            androidLocale = AndroidToDotnetLanguage(Java.Util.Locale.GetDefault(Java.Util.Locale.Category.Display).ToString().Replace("_", "-"));

            if (_CultureInfoCache.ContainsKey(androidLocale))
            {
                return _CultureInfoCache[androidLocale];
            }

            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(androidLocale);
                _CultureInfoCache.Add(androidLocale, ci);
            }
            catch (CultureNotFoundException e1)
            {
                // Android locale not valid .NET culture (eg. "en-ES" : English in Spain)
                // fallback to first characters, in this case "en"

                try
                {
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(androidLocale));
                    Console.WriteLine(androidLocale + " failed, trying " + fallback + " (" + e1.Message + ")");

                    // For example, "en-ES" is not a valid culture, so this retries with the
                    // language part, "en".
                    ci = new CultureInfo(fallback);
                    _CultureInfoCache.Add(androidLocale, ci);
                }
                catch (CultureNotFoundException e2)
                {
                    // Android language not valid .NET culture, falling back to English
                    Console.WriteLine(androidLocale + " couldn't be set, using 'en' (" + e2.Message + ")");
                    // If even the language part is unknown, the last resort is English.
                    ci = new CultureInfo("en");
                    _CultureInfoCache.Add(androidLocale, ci);
                }
            }

            return ci;
        }

        static string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            Console.WriteLine(".NET Fallback Language:"+platCulture.LanguageCode);

            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            // Portuguese falls back to the Portugal variant, and Swiss German maps to de-CH. Every
            // other language code is used unchanged.
            switch (platCulture.LanguageCode)
            {
                case "pt":
                    netLanguage = "pt-PT"; // fallback to Portuguese (Portugal)
                    break;
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
                default:
                    netLanguage = platCulture.LanguageCode;
                    break;
            }
            Console.WriteLine(".NET Fallback Language/Locale:" + netLanguage + " (application-specific)");

            return netLanguage;
        }
        static string AndroidToDotnetLanguage(string AndroidLanguage)
        {
            Console.WriteLine("Android Language:" + AndroidLanguage);
            var netLanguage = AndroidLanguage;

            switch (AndroidLanguage)
            {
                case "ms-MY": //"Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG": //"Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "gsw-CH": //  "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
                default:
                    break;
            }
            Console.WriteLine(".NET Language/Locale:" + netLanguage);
            return netLanguage;
        }


        /// <summary>
        /// Sets both the formatting culture and the resource culture, and only for the calling
        /// thread.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            Console.WriteLine("CurrentCulture set: " + ci.Name);
        }
    }
}
