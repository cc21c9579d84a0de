/*
 * Tests sign-in, failed sign-in and restarts of a signed-in install. Restart builds a new screen
 * on the same folder without wiping it, so the saved state and account file carry over, with the
 * network optionally off. SignIn stops after typing the email and leaves the caller to wait for
 * the outcome it expects. Results are read from the rendered screen, the JSON files in the folder
 * and the backend's Store.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Device;
using Prism;
using Renravan.FastSupport.Apps.Common.Contracts;
using Xamarin.Forms;
using Xunit;

namespace Renravan.FastSupport.Apps.Tests
{
    /// <summary>
    /// Signing in and starting signed in through MainActivity on the device
    /// stand-in, against the backend stand-in started on a free loopback port.
    /// </summary>
    public class SignInTests : WithBackend
    {
        /// <summary>
        /// False as the second argument keeps the folder, unlike FreshPhone and SignedIn, which
        /// pass true; the method returns once '==' has rendered.
        /// </summary>
        public static Screen Restart(bool network = true)
        {
            var screen = new Screen(Folder, false, network: network);
            screen.WaitFor("==");
            return screen;
        }

        /// <summary>
        /// FreshPhone uses the same folder path as Folder, so the files the app writes are the ones
        /// these tests read.
        /// </summary>
        public static Screen SignIn(string email = "anna@example.com")
        {
            var screen = StartTests.FreshPhone();
            screen.Do("tap Login");
            Assert.True(screen.WaitFor("sign-in page"));
            screen.Do("type " + email);
            return screen;
        }

        [Fact]
        public void KnownEmailReachesMainPageWithTheUsersEvents()
        {
            var screen = SignedIn();
            Assert.Contains("Hydraulic pressure too low", screen.Render());
            Assert.DoesNotContain("EDGETEQ", screen.Render());
        }

        [Fact]
        public void EmptyAnswerCancelsAndStaysOnStartupPage()
        {
            // An empty answer acts as a cancel: no error text, and Login remains on the page.
            var screen = SignIn("");
            Assert.Contains("(StartupPage)", screen.Render());
            Assert.DoesNotContain("Login failed", screen.Render());
            Assert.Contains("[ Login ]", screen.Render());
        }

        [Fact]
        public void UnknownEmailShowsLoginFailedAndStaysSignedOut()
        {
            var screen = SignIn("nobody@example.com");
            Assert.True(screen.WaitFor("Login failed, please try again"), screen.Render());
            // A failed sign-in leaves both the saved state and the account cache signed out.
            var state = JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, "Documents", "FastSupport", "applicationState.json")));
            Assert.False((bool)state["IsLoggedIn"]);
            Assert.Equal("[]", File.ReadAllText(Path.Combine(Folder, "Documents", "msal.accounts.json")));
            // A second attempt with the known email must still succeed after the failure.
            screen.Do("tap Login");
            Assert.True(screen.WaitFor("sign-in page"));
            screen.Do("type anna@example.com");
            Assert.True(screen.WaitFor("# 0250000001"), screen.Render());
        }

        [Fact]
        public void RestartPassesTheProfileCheckOrSignsOutWhenTheProfileIsGone()
        {
            SignedIn();
            // The user still exists at the first restart, so the profile check passes.
            Assert.True(Restart().WaitFor("# 0250000001"));
            // The lock guards Store against the backend's request threads; removing the user makes
            // the next check fail.
            lock (Store)
                Store.Data["users"].AsArray().RemoveAt(0);
            var screen = Restart();
            Assert.True(screen.WaitFor("(StartupPage)"), screen.Render());
            Assert.Equal("[]", File.ReadAllText(Path.Combine(Folder, "Documents", "msal.accounts.json")));
        }

        [Fact]
        public void RestartOfflineAfterSwitchingToProductionSignsOutBackToTheBuildsEnvironment()
        {
            var screen = StartTests.FreshPhone();
            // Five taps switch to Production before signing in.
            for (var i = 0; i < 5; i++)
                screen.Do("tap FentavanLogo");
            screen.Do("tap Login");
            Assert.True(screen.WaitFor("sign-in page"));
            screen.Do("type anna@example.com");
            Assert.True(screen.WaitFor("# 0250000001"), screen.Render());
            // An offline restart in Production must end signed out and back in Integration, which
            // is polled on the app's state service.
            screen = Restart(network: false);
            var state = ((PrismApplicationBase)Application.Current).Container.Resolve<IApplicationStateService>();
            Assert.True(screen.WaitFor(() => !state.Current.IsLoggedIn && state.Current.Environment == ApplicationEnvironment.Integration));
        }

        [Fact]
        public void NetworkReturningOnStartupPageWhileSignedInOpensMainPage()
        {
            SignedIn();
            var screen = Restart(network: false);
            // When the app is signed in but offline, it waits on the startup page until the
            // network returns.
            Assert.True(screen.WaitFor("No internet connection"), screen.Render());
            screen.Do("network on");
            Assert.True(screen.WaitFor("# 0250000001"), screen.Render());
        }
    }
}
