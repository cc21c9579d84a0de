/*
 * Covers signed-in work: the events list and its settings toggles, closing events, contacting
 * support through an external app, solution PDFs and feedback, and the machines tab. Tests change
 * the backend Store under its lock, act on the screen, then poll the rendered text or Store values
 * through Event and Closed. OnSolution opens the hydraulic event's solutions and taps one, so
 * feedback tests start on the solution page.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Device;
using Xunit;

namespace Renravan.FastSupport.Apps.Tests
{
    /// <summary>
    /// Signed-in work through MainActivity on the device stand-in against the
    /// backend stand-in.
    /// </summary>
    public class SignedInWorkTests : WithBackend
    {
        /// <summary>
        /// The entry that leads to contacting support; it is tapped like a solution.
        /// </summary>
        private const string ContactSupport = "Following solutions are available";

        private static Screen OnSolution(string solution)
        {
            var screen = SignedIn();
            screen.Do("tap Hydraulic");
            screen.Do("tap " + solution);
            Assert.True(screen.WaitFor("(SolutionPage)"));
            return screen;
        }

        [Fact]
        public void EventsListShowsOpenEventsUnlessClosedOnesAreAskedForAndNamesWithTechnicalDetail()
        {
            var screen = SignedIn();
            // The server-side close only shows after refresh, and the closed event must then
            // disappear from the default list.
            lock (Store)
                Event(103)["closed"] = true;
            screen.Do("refresh");
            Assert.True(screen.WaitFor(() => !screen.Render().Contains("Chain lubrication")), screen.Render());
            screen.Do("tab Settings");
            // These two toggles, per the asserts below, bring closed events back and add the
            // machine heading.
            screen.Do("toggle 1");
            screen.Do("toggle 2");
            screen.Do("tab Events");
            screen.Do("refresh");
            Assert.True(screen.WaitFor("# DRILLTEQ V-200"), screen.Render());
            Assert.Contains("Chain lubrication empty", screen.Render());
        }

        [Fact]
        public void CloseActionClosesAllEventsOfTheRuleOnThatMachine()
        {
            var screen = SignedIn();
            // Closing from the list closes both events of the rule on that machine, 101 and 102,
            // while 103 stays open.
            screen.Do("action Close Hydraulic");
            Assert.True(screen.WaitFor(() => Closed(101) && Closed(102)));
            Assert.False(Closed(103));
            Assert.True(screen.WaitFor(() => !screen.Render().Contains("Hydraulic")), screen.Render());
            Assert.Contains("Chain lubrication", screen.Render());
        }

        [Fact]
        public void ContactSupportOpensTheServiceBoardAndYesBackInTheAppClosesTheEvents()
        {
            // The package registers an app for the link scheme checked below, so support can be
            // opened.
            var screen = SignedIn("com.tapio.serviceboard");
            screen.Do("tap Hydraulic");
            screen.Do("tap " + ContactSupport);
            var intent = screen.Phone.StartedActivities.Last().ToString();
            Assert.Contains("tapio-serviceboard://createServiceCase?", intent);
            // The link carries the machine id and the URL-encoded problem text, with spaces as
            // %20.
            Assert.Contains("machine=hg0250000001&problemDescription=Hydraulic%20pressure%20too%20low", intent);
            screen.Do("background");
            // Coming back to the foreground raises the close-event question; Yes closes the same
            // events as the close action.
            screen.Do("foreground");
            Assert.Contains("dialog: Close Event", screen.Render());
            screen.Do("press Yes");
            Assert.True(screen.WaitFor("(EventsPage)"));
            Assert.True(screen.WaitFor(() => Closed(101) && Closed(102)));
        }

        [Fact]
        public void ContactSupportWithoutTheServiceBoardOffersItsStorePage()
        {
            var screen = SignedIn();
            screen.Do("tap Hydraulic");
            screen.Do("tap " + ContactSupport);
            // Without that app, a dialog offers to install it, and Yes opens its store page.
            Assert.Contains("dialog: service app not found on this device", screen.Render());
            screen.Do("press Yes");
            Assert.Contains("play.google.com/store/apps/details?id=com.tapio.serviceboard", screen.Phone.StartedActivities.Last().ToString());
        }

        [Fact]
        public void SolutionPdfIsFetchedOnceAndYesPutsFeedbackClosesTheGroupAndReturns()
        {
            var screen = OnSolution("Refill the hydraulic oil");
            DemoTests.ShowFile(screen);
            var file = screen.Phone.StartedActivities.Last().Data.ToString().Substring("file://".Length);
            Assert.EndsWith("/Attachments/701.pdf", file);
            var original = File.ReadAllBytes(file);
            // Changing the stored data means identical bytes on the second open prove the cached
            // file was reused and not fetched again.
            lock (Store)
                Store.Data["attachments"][0]["data"] = "AAAA";
            screen.Do("back");
            screen.Do("tap Refill the hydraulic oil");
            DemoTests.ShowFile(screen);
            Assert.Equal(original, File.ReadAllBytes(file));
            screen.Do("tap Yes");
            Assert.True(screen.WaitFor("(EventsPage)"), screen.Render());
            // Yes stores positive feedback on the first solution of event 102's rule and closes
            // both events of the group.
            var feedback = Event(102)["lcsRule"]["solutions"][0]["Feedback"].AsArray().Single();
            Assert.True((bool)feedback["feedback"]);
            Assert.True(Closed(101) && Closed(102));
        }

        [Fact]
        public void NoPutsNegativeFeedbackAndGoesBack()
        {
            var screen = OnSolution("Check the hydraulic pump");
            screen.Do("tap No");
            Assert.True(screen.WaitFor("(SolutionsPage)"));
            // No stores negative feedback on the second solution and leaves the event open.
            Assert.False((bool)Event(102)["lcsRule"]["solutions"][1]["Feedback"].AsArray().Single()["feedback"]);
            Assert.False(Closed(102));
        }

        [Theory]
        [InlineData("Yes", "(EventsPage)")]
        [InlineData("No", "(SolutionsPage)")]
        public void FeedbackTheServerRefusesChangesNothingAndStillMovesOn(string answer, string page)
        {
            var screen = OnSolution("Refill the hydraulic oil");
            lock (Store)
                Event(102)["lcsRule"]["solutions"].AsArray().RemoveAt(0);
            screen.Do("tap " + answer);
            Assert.True(screen.WaitFor(page), screen.Render());
            Assert.Empty(screen.Phone.Crashes);
            Assert.False(Closed(101) || Closed(102));
        }

        [Fact]
        public void MachinesShowTheSubscriptionsWithStatusIconsAndRefresh()
        {
            var screen = SignedIn();
            screen.Do("tab My Device");
            Assert.True(screen.WaitFor("# Workshop North"));
            // The row shows the machine id, model, status, action and description separated by
            // '|'.
            Assert.Contains("- 0240000001 | SAWTEQ B-400 | Solutions available | [Check] | A new machine", screen.Render());
            Assert.Contains("[Close]", screen.Render());
            lock (Store)
                Store.Data["users"][0]["subscriptions"][0]["name"] = "Workshop East";
            screen.Do("refresh");
            Assert.True(screen.WaitFor("# Workshop East"), screen.Render());
        }
    }
}
