// Stand-in for the phone's screen and touch (stubs/Device): shows the app's current page as text
// (title, tabs, labels, buttons, switches, images with a tap action, lists with their groups and
// rows as the cells show them, busy indicators) beside what the phone shows (dialogs, started
// intents, toasts, the sign-in page), and turns typed commands into taps, toggles, context
// actions, pull to refresh, back, background and foreground, network switches and pushes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android;
using Microsoft.Identity.Client;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public class Screen
    {
        private TaskCompletionSource<string> _SignIn;

        public Phone Phone { get; }

        /// <summary>
        /// Makes the phone (with a fresh app folder if asked) and launches the app's main launcher
        /// activity on the calling thread, which becomes the main thread.
        /// </summary>
        public Screen(string dataFolder, bool fresh = false, string locale = "en_US", TargetIdiom idiom = TargetIdiom.Phone,
            IDictionary<string, string> packages = null, bool network = true)
        {
            // An app launched before in this process finishes what it is doing first.
            Phone.Current?.MainThread.RunUntilQuiet(500);
            if (fresh && System.IO.Directory.Exists(dataFolder))
                System.IO.Directory.Delete(dataFolder, true);
            Phone = new Phone(dataFolder) { Locale = locale, Idiom = idiom };
            foreach (var package in packages ?? new Dictionary<string, string>())
                Phone.InstalledPackages[package.Key] = package.Value;
            CrossConnectivity.Network.PowerOn(network);
            // Interactive sign-in is answered by the address typed with the type command alone,
            // with no password and no web page, whereas MSAL's real interactive flow opens the
            // identity provider's sign-in page.
            PublicClientApplication.SignInPage = () =>
            {
                _SignIn = new TaskCompletionSource<string>();
                return _SignIn.Task;
            };
            var launcher = Assembly.Load("Renravan.FastSupport.Apps.Droid").GetTypes()
                .First(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            Phone.Launch(launcher);
            Settle();
        }

        /// <summary>
        /// Runs the main thread until nothing has come for the quiet time.
        /// </summary>
        public void Settle(int quietMilliseconds = 300) => Phone.MainThread.RunUntilQuiet(quietMilliseconds);

        /// <summary>
        /// Runs the main thread until the screen shows the text, or the time is up.
        /// </summary>
        public bool WaitFor(string text, int seconds = 15) => WaitFor(() => Render().Contains(text), seconds);

        /// <summary>
        /// Runs the main thread until the condition (on the screen, the phone or a server) holds,
        /// or the time is up.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int seconds = 15)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                if (condition())
                    return true;
                Phone.MainThread.RunOne(TimeSpan.FromMilliseconds(50));
            }
            return condition();
        }

        public Page CurrentPage
        {
            get
            {
                Page page = Application.Current?.MainPage;
                while (true)
                {
                    if (page is NavigationPage navigation)
                        page = navigation.CurrentPage;
                    else if (page is TabbedPage tabs)
                        page = tabs.CurrentPage;
                    else
                        return page;
                }
            }
        }

        public string Render()
        {
            var text = new StringBuilder();
            var page = CurrentPage;
            if (Application.Current?.MainPage is TabbedPage tabbed)
                text.AppendLine("tabs: " + string.Join(" | ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? $"[{c.Title}]" : c.Title)));
            text.AppendLine($"== {page?.Title ?? page?.GetType().Name} ({page?.GetType().Name}) ==");
            if (page is ContentPage content && content.IsEnabled)
                Show(content.Content, text, "");
            else if (page is ContentPage disabled)
                Show(disabled.Content, text.AppendLine("(page disabled)"), "");
            foreach (var dialog in Phone.Dialogs)
                text.AppendLine($"dialog: {dialog.Title}: {dialog.Message} " + string.Join(" ", dialog.Buttons.Select(b => $"<{b.Text}>")));
            foreach (var intent in Phone.StartedActivities.Skip(Math.Max(0, Phone.StartedActivities.Count - 3)))
                text.AppendLine("started: " + intent);
            foreach (var toast in Phone.Toasts.Skip(Math.Max(0, Phone.Toasts.Count - 3)))
                text.AppendLine("toast: " + toast);
            foreach (var notification in Phone.Push.Notifications)
                text.AppendLine($"notification: {notification.GetStringExtra("title")}: {notification.GetStringExtra("body")}");
            if (_SignIn != null && !_SignIn.Task.IsCompleted)
                text.AppendLine("sign-in page: type the e-mail address (type nothing to cancel)");
            if (!CrossConnectivity.Current.IsConnected)
                text.AppendLine("(network off)");
            foreach (var crash in Phone.Crashes)
                text.AppendLine("crashed: " + crash.Message);
            return text.ToString();
        }

        private void Show(Element element, StringBuilder text, string indent)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    text.AppendLine(indent + label.Text);
                    return;
                case Button button:
                    text.AppendLine(indent + $"[ {button.Text} ]" + (Enabled(button) ? "" : " (disabled)"));
                    return;
                case Switch toggle:
                    text.AppendLine(indent + $"switch {Switches().IndexOf(toggle) + 1}: " + (toggle.IsToggled ? "on" : "off"));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        text.AppendLine(indent + "(busy)");
                    return;
                case Image image:
                    var name = ImageName(image);
                    if (image.GestureRecognizers.Any() && name != null)
                        text.AppendLine(indent + $"image {name} (tap)");
                    else if (name != null)
                        text.AppendLine(indent + $"[{name}]");
                    return;
                case WebView web:
                    text.AppendLine(indent + "document: " + (web.GetType().GetProperty("Uri")?.GetValue(web) ?? (web.Source as UrlWebViewSource)?.Url));
                    return;
                case ListView list:
                    if (list.IsRefreshing)
                        text.AppendLine(indent + "(refreshing)");
                    foreach (var (cell, header) in Rows(list))
                        text.AppendLine(indent + (header ? "# " : "- ") + CellText(cell) + (cell.IsEnabled || header ? "" : " (disabled)"));
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Show(child, text, indent);
        }

        private static string ImageName(Image image)
        {
            var painted = image.GetType().GetProperty("Source", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            return painted?.PropertyType == typeof(string) ? (string)painted.GetValue(image) : (image.Source as FileImageSource)?.File;
        }

        private string CellText(Cell cell)
        {
            var parts = new StringBuilder();
            if (cell is ViewCell viewCell)
                Show(viewCell.View, parts, "");
            else if (cell is TextCell textCell)
                parts.AppendLine(textCell.Text);
            return string.Join(" | ", parts.ToString().Split('\n').Select(p => p.Trim()).Where(p => p.Length > 0));
        }

        private static IEnumerable<(Cell Cell, bool Header)> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (var i = 0; i < items.Count; i++)
                    yield return (items[i], false);
                yield break;
            }
            for (var g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                yield return (group.HeaderContent, true);
                for (var i = 0; i < group.Count; i++)
                    yield return (group[i], false);
            }
        }

        private List<T> Find<T>(Element element = null, List<T> found = null) where T : Element
        {
            found = found ?? new List<T>();
            element = element ?? (CurrentPage as ContentPage)?.Content;
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return found;
            if (element is T match)
                found.Add(match);
            if (element is ListView list)
                foreach (var (cell, _) in Rows(list))
                    if (cell is ViewCell viewCell)
                        Find(viewCell.View, found);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Find(child, found);
            return found;
        }

        private List<Switch> Switches() => Find<Switch>();

        private static bool Enabled(VisualElement element)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled)
                    return false;
            return true;
        }

        /// <summary>
        /// Carries out one typed command and returns what happened, then the screen.
        /// </summary>
        public string Do(string command)
        {
            var words = command.Trim().Split(new[] { ' ' }, 2);
            var verb = words[0].ToLowerInvariant();
            var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            string said;
            try
            {
                said = Act(verb, argument);
            }
            catch (Exception e)
            {
                said = "error: " + e.Message;
            }
            Settle();
            return said + Environment.NewLine + Render();
        }

        private string Act(string verb, string argument)
        {
            switch (verb)
            {
                case "tap": return Tap(argument);
                case "tab":
                    var tabs = (TabbedPage)Application.Current.MainPage;
                    tabs.CurrentPage = tabs.Children.First(c => c.Title == argument);
                    return "tab " + argument;
                case "toggle":
                    var toggle = Switches()[int.Parse(argument) - 1];
                    toggle.IsToggled = !toggle.IsToggled;
                    return "toggled";
                case "action":
                    return ContextAction(argument);
                case "refresh":
                    ((IListViewController)Find<ListView>().First()).SendRefreshing();
                    return "pulled to refresh";
                case "back":
                    var navigation = (Application.Current.MainPage as TabbedPage)?.CurrentPage as NavigationPage;
                    if (navigation == null || navigation.StackDepth < 2)
                        return "nothing to go back to";
                    navigation.PopAsync();
                    return "back";
                case "press":
                    var dialog = Phone.Dialogs.Last(d => d.Buttons.Any(b => b.Text == argument));
                    dialog.Press(argument);
                    return "pressed " + argument;
                case "type":
                    var signIn = _SignIn;
                    if (signIn == null || signIn.Task.IsCompleted)
                        return "no sign-in page";
                    signIn.SetResult(argument);
                    return "typed";
                case "background":
                    Phone.Background();
                    return "in the background";
                case "foreground":
                    Phone.Foreground();
                    return "in the foreground";
                case "network":
                    CrossConnectivity.Network.Switch(argument == "on");
                    return "network " + argument;
                case "push":
                    var parts = argument.Split(new[] { ' ' }, 3);
                    Phone.Push.Send(parts.Length > 1 ? parts[1] : "Event", parts.Length > 2 ? parts[2] : string.Empty, parts[0]);
                    return "pushed " + parts[0];
                case "notification":
                    var notification = Phone.Push.Notifications.Last();
                    Phone.Push.Notifications.Remove(notification);
                    Phone.Foreground(notification);
                    return "opened the notification";
                case "wait":
                    var until = DateTime.UtcNow.AddSeconds(double.Parse(argument == "" ? "1" : argument));
                    while (DateTime.UtcNow < until)
                        Phone.MainThread.RunOne(TimeSpan.FromMilliseconds(50));
                    return "waited";
                case "screen":
                    return string.Empty;
                default:
                    return "commands: tap TEXT, tab TITLE, toggle N, action TEXT ROW, refresh, back, press BUTTON, type EMAIL, "
                        + "background, foreground, network on|off, push ID [TITLE [BODY]], notification, wait SECONDS, screen, quit";
            }
        }

        private string Tap(string text)
        {
            var button = Find<Button>().FirstOrDefault(b => b.Text == text);
            if (button != null)
            {
                if (!Enabled(button))
                    return text + " is disabled";
                ((IButtonController)button).SendClicked();
                return "tapped " + text;
            }
            var image = Find<Image>().FirstOrDefault(i => ImageName(i) == text && i.GestureRecognizers.Any());
            if (image != null)
            {
                // Every tap recognizer on the image fires once, whatever its NumberOfTapsRequired,
                // whereas on a real phone a recognizer asking for two taps fires only after a
                // double tap.
                foreach (var tap in image.GestureRecognizers.OfType<TapGestureRecognizer>())
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                        .Invoke(tap, new object[] { image });
                return "tapped " + text;
            }
            foreach (var list in Find<ListView>())
            {
                var index = 0;
                var group = -1;
                foreach (var (cell, header) in Rows(list))
                {
                    if (header)
                    {
                        group++;
                        index = 0;
                        continue;
                    }
                    if (CellText(cell).Contains(text))
                    {
                        if (!cell.IsEnabled)
                            return "the row is disabled";
                        list.NotifyRowTapped(Math.Max(group, 0), index, cell);
                        return "tapped row " + CellText(cell);
                    }
                    index++;
                }
            }
            return "nothing to tap: " + text;
        }

        private string ContextAction(string argument)
        {
            foreach (var list in Find<ListView>())
                foreach (var (cell, header) in Rows(list))
                {
                    var action = header ? null : cell.ContextActions.FirstOrDefault(a => argument.StartsWith(a.Text + " "));
                    if (action != null && CellText(cell).Contains(argument.Substring(action.Text.Length + 1)))
                    {
                        ((IMenuItemController)action).Activate();
                        return $"{action.Text} on {CellText(cell)}";
                    }
                }
            return "no such row or action: " + argument;
        }
    }
}
