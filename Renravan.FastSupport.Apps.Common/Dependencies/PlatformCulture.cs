namespace Renravan.FastSupport.Apps.Common.Dependencies
{
    /// <summary>
    /// A platform's locale name such as "en_US" or "en-US"; its language part is the fallback.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
        }

        public string LanguageCode { get; }
    }
}
