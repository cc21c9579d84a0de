/*
 * Checks the startup page online and offline, the hidden environment switch and the locale
 * fallback, each from a freshly wiped install. FreshPhone builds the screen with the wipe flag set
 * and waits for the startup page, and the other test classes reuse it. Parallel runs are disabled
 * because all tests share one folder and Application.Current.
 */
using System.IO;
using Device;
using Prism;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renravan.FastSupport.Apps.Tests
{
    /// <summary>
    /// The start, the environment switch and the language, through
    /// MainActivity on the device stand-in.
    /// </summary>
    public class StartTests
    {
        public static Screen FreshPhone(string locale = "en_US", bool network = true)
        {
            // True as the second argument starts from a clean folder; locale and network set the
            // device conditions.
            var screen = new Screen(Path.Combine(Path.GetTempPath(), "fastsupport-tests"), true, locale, network: network);
            Assert.True(screen.WaitFor("(StartupPage)"), screen.Render());
            return screen;
        }

        [Fact]
        public void FreshInstallOnlineShowsStartupPageWithLoginAndDemo()
        {
            var screen = FreshPhone().Render();
            Assert.Contains("(StartupPage)", screen);
            // Carriage returns are stripped so the newline check holds whatever line endings
            // Render produces.
            Assert.Contains("[ Login ]\n", screen.Replace("\r", ""));
            Assert.Contains("[ Demo ]", screen);
            Assert.DoesNotContain("No internet connection", screen);
        }

        [Fact]
        public void OfflineShowsNoInternetConnectionAndDisablesLogin()
        {
            var screen = FreshPhone(network: false).Render();
            Assert.Contains("No internet connection", screen);
            Assert.Contains("[ Login ] (disabled)", screen);
        }

        [Fact]
        public void FiveLogoTapsSwapIntegrationAndProductionWithTheDevLabel()
        {
            var screen = FreshPhone();
            Assert.Contains("Dev\n", screen.Render().Replace("\r", ""));
            // Five quick taps switch the environment, and the Dev label disappears; five more
            // bring it back.
            for (var i = 0; i < 5; i++)
                screen.Do("tap FentavanLogo");
            Assert.DoesNotContain("Dev\n", screen.Render().Replace("\r", ""));
            for (var i = 0; i < 5; i++)
                screen.Do("tap FentavanLogo");
            Assert.Contains("Dev\n", screen.Render().Replace("\r", ""));
        }

        [Fact]
        public void LogoTapsSpreadOverMoreThanThreeSecondsChangeNothing()
        {
            var screen = FreshPhone();
            for (var i = 0; i < 3; i++)
                screen.Do("tap FentavanLogo");
            // The wait puts the last two taps more than three seconds after the first, so the five
            // taps switch nothing.
            screen.Do("wait 3.5");
            for (var i = 0; i < 2; i++)
                screen.Do("tap FentavanLogo");
            Assert.Contains("Dev\n", screen.Render().Replace("\r", ""));
        }

        /// <summary>
        /// German maps to de, while an unknown locale and en_ES give en; gsw_CH, Swiss German,
        /// gives de.
        /// </summary>
        [Theory]
        [InlineData("de_DE", "de")]
        [InlineData("xx_YY", "en")]
        [InlineData("en_ES", "en")]
        [InlineData("gsw_CH", "de")]
        public void DeviceLocalePicksTheCultureWithLocalizesFallbacks(string locale, string language)
        {
            FreshPhone(locale);
            // The culture is read from the app's ILocalize service after start.
            var localize = ((PrismApplicationBase)Application.Current).Container.Resolve<ILocalize>();
            Assert.Equal(language, localize.GetCurrentCultureInfo().TwoLetterISOLanguageName);
        }
    }
}
