/*
 * Drives a signed-in session through the screen helper to check push registration, tapped
 * notifications, logout and error display. Each test starts from SignedIn, sends text commands
 * with Do, and polls the rendered screen or the backend's Store with WaitFor. Some tests call
 * StopBackend partway through so that the app's requests fail.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Device;
using Prism;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Helpers;
using Xamarin.Forms;
using Xunit;

namespace Renravan.FastSupport.Apps.Tests
{
    /// <summary>
    /// Push notifications, logout signed in and error messages through
    /// MainActivity on the device stand-in against the backend stand-in.
    /// </summary>
    public class PushTests : WithBackend
    {
        [Fact]
        public void EnteringMainPageSignedInRegistersTheDevice()
        {
            var screen = SignedIn();
            // Registration arrives asynchronously after the main page opens, so the count is
            // polled; Single below also fails if more than one arrived.
            Assert.True(screen.WaitFor(() => Store.Registrations.Count == 1));
            var registration = Store.Registrations.Single();
            Assert.Equal(screen.Phone.Push.Token, (string)registration["devicetoken"]);
            Assert.Equal("android", (string)registration["platform"]);
            Assert.Equal("en", (string)registration["language"]);
            Assert.Equal("Dev", (string)registration["environment"]);
            Assert.Equal("anna@example.com", (string)registration["user"]);
        }

        /// <summary>
        /// Event 104 is expected to open its solutions, while id 999 is expected to end on the
        /// events list.
        /// </summary>
        [Theory]
        [InlineData("104", "Remove the chips from the trimmer", "(SolutionsPage)")]
        [InlineData("999", "# 0250000001", "(EventsPage)")]
        public void TappedNotificationBringsTheAppBackOnTheEventsSolutions(string eventId, string shown, string page)
        {
            var screen = SignedIn();
            // The app is backgrounded first, so the push is rendered as a notification line, which
            // the assert checks.
            screen.Do("background");
            screen.Do($"push {eventId} Event Edge trimmer blocked");
            Assert.Contains("notification: Event: Edge trimmer blocked", screen.Render());
            screen.Do("notification");
            Assert.True(screen.WaitFor(shown), screen.Render());
            Assert.Contains(page, screen.Render());
            // No crash may occur, even for the id that ends on the events list.
            Assert.Empty(screen.Phone.Crashes);
        }

        [Fact]
        public void NotificationTappedWhileTheServerIsDownGoesBackToTheEventsList()
        {
            var screen = SignedIn();
            screen.Do("background");
            StopBackend();
            screen.Do("push 104 Event Edge trimmer blocked");
            screen.Do("notification");
            // Both conditions are polled together: the stored last notification must be cleared
            // and the events list shown.
            Assert.True(screen.WaitFor(() => StoreNavigationData.LastNotification == null && screen.Render().Contains("(EventsPage)")), screen.Render());
        }

        [Fact]
        public void LogoutSignedInUnregistersSignsOutAndResets()
        {
            // Logout is checked in four places: the backend registration, the account cache file,
            // the saved state, and the HTTP client's authorization header.
            var screen = SignedIn();
            screen.Do("tab Settings");
            screen.Do("tap Logout");
            Assert.True(screen.WaitFor("(StartupPage)"));
            Assert.Empty(Store.Registrations);
            Assert.Equal("[]", File.ReadAllText(Path.Combine(Folder, "Documents", "msal.accounts.json")));
            var state = JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, "Documents", "FastSupport", "applicationState.json")));
            Assert.False((bool)state["IsLoggedIn"]);
            Assert.Equal("", (string)state["EmailAddress"]);
            // Resolved from the running app's Prism container, so the check sees the service the
            // app uses.
            var authentication = ((PrismApplicationBase)Application.Current).Container.Resolve<IAuthenticationService>();
            Assert.Null(authentication.GetTokenizedHttpClient().Result.DefaultRequestHeaders.Authorization.Parameter);
        }

        [Fact]
        public void InIntegrationAnErrorIsShownAsAToast()
        {
            var screen = SignedIn();
            // With the backend down, logout's requests fail; the error must show as a toast while
            // the app stays on settings.
            StopBackend();
            screen.Do("tab Settings");
            screen.Do("tap Logout");
            Assert.True(screen.WaitFor("toast: "), screen.Render());
            Assert.Contains("(SettingsPage)", screen.Render());
        }
    }
}
