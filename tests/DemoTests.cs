/*
 * Drives the app in demo mode through text commands on a simulated phone and checks what it
 * renders. Each test starts from a fresh phone through Demo, so no state carries over between
 * tests. Most checks read the rendered rows from Rows. Others read what the phone recorded, such
 * as started activities, crashes or files in its data folder. Waits go through WaitFor, with the
 * rendered screen as the failure message.
 */
using System.IO;
using System.Linq;
using Device;
using Newtonsoft.Json.Linq;
using Renravan.FastSupport.Apps.Common.ViewModels;
using Xunit;

namespace Renravan.FastSupport.Apps.Tests
{
    /// <summary>
    /// Demo mode through MainActivity on the device stand-in; no server runs.
    /// </summary>
    public class DemoTests
    {
        /// <summary>
        /// The wait for heading # 0250000000 makes sure the demo events list is shown before a test
        /// acts on it; a locale other than en_US changes the app's culture from the start.
        /// </summary>
        private static Screen Demo(string locale = "en_US")
        {
            var screen = StartTests.FreshPhone(locale);
            screen.Do("tap Demo");
            Assert.True(screen.WaitFor("# 0250000000"), screen.Render());
            return screen;
        }

        /// <summary>
        /// Taps Show File once the solution page's background load has set the PDF path.
        /// </summary>
        internal static void ShowFile(Screen screen)
        {
            // Waits on the view model rather than on screen text, because the path is set by a
            // background load and tapping earlier would race it.
            Assert.True(screen.WaitFor(() => !string.IsNullOrEmpty((screen.CurrentPage.BindingContext as SolutionPageViewModel)?.PdfFilePath)), screen.Render());
            screen.Do("tap Show File");
        }

        /// <summary>
        /// Keeps the trimmed rendered lines that begin with "# " (headings such as a machine
        /// number) or "- ", in screen order; tab bars and other lines are dropped.
        /// </summary>
        private static string[] Rows(Screen screen) =>
            screen.Render().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("- ") || l.StartsWith("# ")).ToArray();

        [Fact]
        public void DemoOpensMainPageWithThreeTabs()
        {
            var screen = Demo();
            Assert.Contains("tabs: [Events] | My Device | Settings", screen.Render());
        }

        [Fact]
        public void EventsAreGroupedPerMachineAndMergedByRuleWithCountShareAndDuration()
        {
            var rows = Rows(Demo());
            Assert.Equal(3, rows.Count(r => r.StartsWith("# ")));
            var saw = rows.Single(r => r.Contains("Saw blade worn"));
            Assert.Contains("[MultiEvents] | 2 |", saw);
            Assert.Contains("| 70% |", saw);
            Assert.Contains("| 30 Min |", saw);
            Assert.DoesNotContain("[MultiEvents]", rows.Single(r => r.Contains("Pressure beam fault")));
            Assert.Single(rows, r => r.Contains("Glue temperature too low"));
            // The order check ties the merged saw row to the group of machine 0240000000: it must
            // come after that heading.
            var sawMachine = System.Array.IndexOf(rows, "# 0240000000");
            Assert.True(System.Array.IndexOf(rows, saw) > sawMachine);
        }

        [Fact]
        public void CloseActionRemovesTheRuleOnlyOnThatMachine()
        {
            var screen = Demo();
            // Closing on one machine must leave another rule's row, Pressure beam fault, in place.
            screen.Do("action Close Saw blade worn");
            var rows = Rows(screen);
            Assert.DoesNotContain(rows, r => r.Contains("Saw blade worn"));
            Assert.Contains(rows, r => r.Contains("Pressure beam fault"));
        }

        [Fact]
        public void EventRowOpensSolutionsRankedBySuccessRateWithoutContactSupport()
        {
            var screen = Demo();
            screen.Do("tap Glue temperature too low");
            Assert.True(screen.WaitFor("(SolutionsPage)"));
            var solutions = Rows(screen);
            // The ranking is read from the first three rows in order, so any change in success
            // rates or sorting shows up as a mismatch here.
            Assert.StartsWith("- #1 | Check the glue pot heater", solutions[0]);
            Assert.StartsWith("- #2 | Refill the glue pot", solutions[1]);
            Assert.StartsWith("- #3 | Check the temperature sensor", solutions[2]);
            Assert.DoesNotContain("Following solutions are available", screen.Render());
        }

        [Fact]
        public void SolutionShowsItsDemoPdfAndFeedbackSendsNothing()
        {
            var screen = Demo();
            screen.Do("tap Vacuum pressure too low");
            screen.Do("tap Clean the suction cups");
            Assert.True(screen.WaitFor("(SolutionPage)"));
            ShowFile(screen);
            Assert.EndsWith("/DemoSolutions.DemoSolution22.pdf }", screen.Phone.StartedActivities.Last().ToString());
            Assert.True(File.Exists(screen.Phone.StartedActivities.Last().Data.ToString().Substring("file://".Length)));
            // Both feedback answers are given with no server running, and the page must still be
            // SolutionPage afterwards.
            screen.Do("tap Yes");
            screen.Do("tap No");
            Assert.Contains("(SolutionPage)", screen.Render());
        }

        [Fact]
        public void TermsOfUseOpenTheDocumentPage()
        {
            var screen = Demo();
            screen.Do("tab Settings");
            screen.Do("tap Terms of use");
            Assert.True(screen.WaitFor("document: general terms and conditions"), screen.Render());
        }

        [Fact]
        public void MyDeviceShowsTheThreeDemoMachines()
        {
            var screen = Demo();
            screen.Do("tab My Device");
            var rows = Rows(screen);
            Assert.Equal("# Demo-Subscription", rows[0]);
            Assert.StartsWith("- 0250000000 | DRILLTEQ V-200 | Solutions available | [Check]", rows[1]);
            Assert.Contains("SAWTEQ B-400", rows[2]);
            Assert.Contains("EDGETEQ S-380", rows[3]);
            // A refresh in demo mode must finish with no (refreshing) marker left, leave the rows
            // unchanged and record no crash.
            Assert.DoesNotContain("(refreshing)", screen.Do("refresh"));
            Assert.Equal(rows, Rows(screen));
            Assert.Empty(screen.Phone.Crashes);
        }

        [Fact]
        public void SettingsSwitchesPersistAndChangeTheEventsList()
        {
            var screen = Demo();
            screen.Do("tab Settings");
            // Switches are addressed by their position; the saved JSON shows that switches 1 and 2
            // set ShowClosedEvents and ShowTapioNameInstead.
            screen.Do("toggle 1");
            screen.Do("toggle 2");
            // The settings are read back from the state file on disk, so the test checks what
            // persists, not just the view model.
            var state = JObject.Parse(File.ReadAllText(Path.Combine(screen.Phone.DataFolder, "Documents", "FastSupport", "applicationState.json")));
            Assert.True((bool)state["ShowClosedEvents"]);
            Assert.True((bool)state["ShowTapioNameInstead"]);
            screen.Do("tab Events");
            // After the refresh, a heading shows the machine name SAWTEQ B-400 in place of its
            // number, and a closed event row ends in (disabled).
            screen.Do("refresh");
            var rows = Rows(screen);
            Assert.Contains("# SAWTEQ B-400", rows);
            Assert.Contains(rows, r => r.Contains("Glue temperature too low") && r.EndsWith("(disabled)"));
        }

        [Theory]
        [InlineData("en_US", "PrivacyPolicyEn.pdf")]
        [InlineData("de_DE", "PrivacyPolicy.pdf")]
        public void PrivacyPolicyOpensThePdfOfTheCulture(string locale, string file)
        {
            var screen = Demo(locale);
            screen.Do("tab Settings");
            screen.Do("tap Privacy Policy");
            // The PDF follows the locale: en_US expects PrivacyPolicyEn.pdf and de_DE expects
            // PrivacyPolicy.pdf.
            Assert.EndsWith("/" + file + " }", screen.Phone.StartedActivities.Last().ToString());
        }

        [Fact]
        public void LogoutReturnsToStartupPage()
        {
            var screen = Demo();
            screen.Do("tab Settings");
            screen.Do("tap Logout");
            // After logout the startup page must offer the Demo button again.
            Assert.True(screen.WaitFor("(StartupPage)"), screen.Render());
            Assert.Contains("[ Demo ]", screen.Render());
        }
    }
}
