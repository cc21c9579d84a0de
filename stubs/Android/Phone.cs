// Stand-in for the Android phone the app runs on: its settings (installed packages, locale, idiom,
// network), what it shows beside the app (started intents, dialogs, toasts) and the app's main
// thread. The device program (stubs/Device) and the tests drive it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms;

namespace Android
{
    public class Phone
    {
        public static Phone Current { get; set; }

        /// <summary>
        /// Installed packages with the URL scheme each one opens (empty for none).
        /// </summary>
        public Dictionary<string, string> InstalledPackages { get; } = new Dictionary<string, string>
        {
            { "com.android.chrome", "https" },
        };

        public string Locale { get; set; } = "en_US";

        public TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        /// <summary>
        /// The app's private folder (HOME).
        /// </summary>
        public string DataFolder { get; set; }

        public List<Intent> StartedActivities { get; } = new List<Intent>();

        public List<AlertDialog> Dialogs { get; } = new List<AlertDialog>();

        public List<string> Toasts { get; } = new List<string>();

        public List<Exception> Crashes { get; } = new List<Exception>();

        public Looper MainThread { get; } = new Looper();

        public Activity Activity { get; set; }

        public bool InForeground { get; private set; }

        public PushService Push { get; } = new PushService();

        public XElement Manifest { get; } = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        public string PackageName => (string)Manifest.Attribute("package");

        public Phone(string dataFolder)
        {
            DataFolder = dataFolder;
            // The app's personal folder ($HOME/Documents here) must exist, as it does on a phone.
            Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataFolder);
            // A phone made in the same process (as tests do) takes over what the earlier one's
            // app still sends to its main thread, so that work ends instead of waiting forever.
            Current?.MainThread.RetireInto(MainThread);
            Current = this;
        }

        /// <summary>
        /// Launches the activity marked as the main launcher, as the home screen does.
        /// </summary>
        public void Launch(Type activityType, Intent intent = null)
        {
            MainThread.Attach();
            Activity = (Activity)Activator.CreateInstance(activityType);
            Activity.Create(intent ?? new Intent("android.intent.action.MAIN"));
            Activity.Start();
            Activity.Resume();
            InForeground = true;
        }

        public void Background()
        {
            if (!InForeground)
                return;
            InForeground = false;
            Activity.Pause();
            Activity.Stop();
        }

        /// <summary>
        /// Brings the app back, handing it the intent of a tapped notification if there is one.
        /// </summary>
        public void Foreground(Intent intent = null)
        {
            if (intent != null)
                Activity.NewIntent(intent);
            if (InForeground)
                return;
            Activity.Start();
            Activity.Resume();
            InForeground = true;
        }

        /// <summary>
        /// Starts the activity for an intent: one of an installed app by package or URL scheme,
        /// the browser for web links and the document viewer for files.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            var scheme = intent.Data?.Scheme;
            var handled = scheme == null || scheme == "file" || scheme == "content"
                || InstalledPackages.ContainsKey(intent.Package ?? string.Empty)
                || InstalledPackages.Values.Contains(scheme == "http" ? "https" : scheme);
            if (!handled)
                throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            StartedActivities.Add(intent);
        }
    }

    /// <summary>
    /// The main thread's message queue; it is also the synchronization context there, so awaits
    /// on the main thread return to it.
    /// </summary>
    public class Looper : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _Queue =
            new BlockingCollection<(SendOrPostCallback, object)>();

        public Thread Thread { get; private set; }

        /// <summary>
        /// Makes the calling thread the main thread.
        /// </summary>
        public void Attach()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public bool IsMainThread => Thread.CurrentThread == Thread;

        private Looper _Successor;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (_Successor != null)
                _Successor.Post(d, state);
            else
                _Queue.Add((d, state));
        }

        /// <summary>
        /// Runs messages until none has come for the quiet time.
        /// </summary>
        public void RunUntilQuiet(int quietMilliseconds)
        {
            while (RunOne(TimeSpan.FromMilliseconds(quietMilliseconds)))
            {
            }
        }

        /// <summary>
        /// Hands the queued and all later messages on to another main thread.
        /// </summary>
        public void RetireInto(Looper successor)
        {
            _Successor = successor;
            while (_Queue.TryTake(out var message))
                successor.Post(message.Callback, message.State);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        /// <summary>
        /// Runs one queued message, waiting for one at most the given time; an exception that
        /// escapes it is the app's crash.
        /// </summary>
        public bool RunOne(TimeSpan wait)
        {
            if (!_Queue.TryTake(out var message, wait))
                return false;
            try
            {
                message.Callback(message.State);
            }
            catch (Exception e)
            {
                Phone.Current.Crashes.Add(e);
                Console.Error.WriteLine("app crashed: " + e);
            }
            return true;
        }
    }
}
