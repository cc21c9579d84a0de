// Stand-in for Android's Android.App, Android.Content, Android.Content.PM, Android.Net, Android.OS,
// Android.Util, Android.Widget, Android.Support.V7.App and Java.Util: called members only, over the
// Phone.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnNewIntent(Intent intent) { }

        // The phone's lifecycle calls.
        public void Create(Intent intent) { Intent = intent; OnCreate(null); }
        public void Start() => OnStart();
        public void Resume() => OnResume();
        public void Pause() => OnPause();
        public void Stop() => OnStop();
        public void NewIntent(Intent intent) => OnNewIntent(intent);
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public class AlertDialog
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } = new List<(string, EventHandler<DialogClickEventArgs>)>();

        public void Show() => Phone.Current.Dialogs.Add(this);

        /// <summary>
        /// The person presses one of the dialog's buttons: the dialog closes, then the button acts.
        /// </summary>
        public void Press(string text)
        {
            var button = Buttons.Find(b => b.Text == text);
            Phone.Current.Dialogs.Remove(this);
            button.Handler?.Invoke(this, new DialogClickEventArgs());
        }

        public class Builder : IDisposable
        {
            private readonly AlertDialog _Dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title) { _Dialog.Title = title; return this; }
            public Builder SetMessage(string message) { _Dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _Dialog.Buttons.Add((text, handler)); return this; }
            /// <summary>
            /// In this stub every button is appended to one list, so setting a button twice keeps
            /// both; Android keeps one positive and one negative button, and a later call replaces
            /// the earlier one.
            /// </summary>
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _Dialog.Buttons.Add((text, handler)); return this; }
            public AlertDialog Create() => _Dialog;
            public void Dispose() { }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => Phone.Current.PackageName;
        /// <summary>
        /// As on the phone, a context that is not an activity starts activities only in a new task.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (!(this is App.Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
                throw new Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            Phone.Current.StartActivity(intent);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) => Action = action;

        public Intent(string action, Net.Uri data) : this(action) => Data = data;

        public string Action { get; }
        public Net.Uri Data { get; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value : null;

        public override string ToString() => $"Intent {{ act={Action}{(Data == null ? "" : " dat=" + Data)}{(Flags == 0 ? "" : $" flg=0x{(int)Flags:x}")}{(Package == null ? "" : " pkg=" + Package)} }}";
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    public class ResolveInfo
    {
    }

    public class PackageInfo
    {
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager
    {
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        /// <summary>
        /// This stub ignores the intent's action and the flags, so any intent whose package is
        /// installed gets one match; Android returns only services whose intent filters match the
        /// intent.
        /// </summary>
        public IList<ResolveInfo> QueryIntentServices(Intent intent, int flags) =>
            Phone.Current.InstalledPackages.ContainsKey(intent.Package ?? string.Empty) ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();

        public int[] GetPackageGids(string packageName) =>
            Phone.Current.InstalledPackages.ContainsKey(packageName) ? new int[0] : throw new NameNotFoundException(packageName);

        /// <summary>
        /// The app's own version comes from its AndroidManifest.xml.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // For another installed package this stub still returns the app's own version from its
            // manifest and ignores the flags; Android returns that package's own PackageInfo.
            if (packageName != Phone.Current.PackageName)
                GetPackageGids(packageName);
            System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = Phone.Current.Manifest;
            return new PackageInfo
            {
                VersionCode = (int?)manifest.Attribute(android + "versionCode") ?? 0,
                VersionName = (string)manifest.Attribute(android + "versionName"),
            };
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly System.Uri _Uri;

        private Uri(string uri) => _Uri = new System.Uri(uri, UriKind.RelativeOrAbsolute);

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _Uri.IsAbsoluteUri ? _Uri.Scheme : null;

        public override string ToString() => _Uri.OriginalString;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long,
    }

    public class Toast
    {
        private readonly string _Text;

        private Toast(string text) => _Text = text;

        /// <summary>
        /// In this stub the duration is ignored and Show only records the text, whereas Android
        /// displays the toast for the short or long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Current.Toasts.Add(_Text);
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Java.Util
{
    public class Locale
    {
        private readonly string _Name;

        private Locale(string name) => _Name = name;

        public sealed class Category
        {
            public static Category Display { get; } = new Category();
        }

        public static Locale GetDefault(Category category) => new Locale(Android.Phone.Current.Locale);

        public override string ToString() => _Name;
    }
}
