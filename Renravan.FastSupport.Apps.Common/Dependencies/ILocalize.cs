/*
 * Contract for reading and setting the current culture; push registration sends its language.
 */
using System.Globalization;

namespace Renravan.FastSupport.Apps.Common.Dependencies
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
