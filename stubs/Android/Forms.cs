// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init gives the real Xamarin.Forms its
// platform services on the phone (runtime platform Android, the phone's idiom, one main thread
// with a queue, timers, the loaded assemblies for DependencyService, system resources), and the
// activity base class hands the app's lifecycle on to the Xamarin.Forms application.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V7.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static void Init(global::Android.App.Activity activity, Bundle bundle)
        {
            Device.PlatformServices = new PhonePlatformServices();
            Device.SetIdiom(global::Android.Phone.Current.Idiom);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
        }
    }

    public class FormsAppCompatActivity : AppCompatActivity
    {
        private Application _Application;
        private bool _Started;
        private bool _Paused;

        /// <summary>
        /// Only stores the application in this stub; Xamarin.Forms on Android also sets up the
        /// platform and shows the application's MainPage.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            _Application = application;
            Application.Current = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_Started)
                Send("SendStart");
            _Started = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_Paused)
                Send("SendResume");
            _Paused = false;
        }

        protected override void OnPause()
        {
            base.OnPause();
            Send("SendSleep");
            _Paused = true;
        }

        private void Send(string lifecycleMethod) =>
            typeof(Application).GetMethod(lifecycleMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(_Application, null);
    }

    internal class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    internal class PhoneTicker : Ticker
    {
        private Timer _Timer;

        protected override void EnableTimer() =>
            _Timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer() => _Timer?.Dispose();
    }

    internal class PhonePlatformServices : IPlatformServices
    {
        private static global::Android.Looper MainThread => global::Android.Phone.Current.MainThread;

        public bool IsInvokeRequired => !MainThread.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub; Xamarin.Forms on Android follows the system's night mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => input.GetHashCode().ToString("x");

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                default: return 18;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Throws in this stub, whereas Xamarin.Forms on Android downloads the stream from the URI.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) =>
            global::Android.Phone.Current.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Gives a fixed 100 by 40 size in this stub, whereas Android measures the native view
        /// against the constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 40));
    }
}
