// Stands in for Forms.Init and FormsAppCompatActivity of the Xamarin.Forms Android platform: the
// platform services on the phone's main thread, the device info, the system resources, the
// [ExportRenderer] registrations, and the activity that shows an Application on the screen.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity);
            Device.SetIdiom(TargetIdiom.Phone);

            // A new phone process would start with empty registrations; this one keeps them.
            if (IsInitialized)
            {
                return;
            }
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            Screen.Subscribe();
            IsInitialized = true;
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient _http = new HttpClient();

            private static Handler MainThread => new Handler(Looper.MainLooper);

            public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light here; Xamarin.Forms follows the phone's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                MainThread.PostDelayed(() =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                }, (long)interval.TotalMilliseconds);
            }

            public Ticker CreateTicker() => new HandlerTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            /// <summary>
            /// Android's text sizes, in sp.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await _http.GetAsync(uri, cancellationToken);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
            }

            /// <summary>
            /// Throws here; Xamarin.Forms returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => global::Android.App.Application.Context.StartActivity(new Intent("android.intent.action.VIEW") { Data = global::Android.Net.Uri.Parse(uri.ToString()) });

            public void QuitApplication() => throw new NotSupportedException();

            /// <summary>
            /// Nothing is measured on the stand-in's screen.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }

        /// <summary>
        /// Animation frames every 16 ms on the main thread, while an animation runs.
        /// </summary>
        private sealed class HandlerTicker : Ticker
        {
            private bool _enabled;

            protected override void EnableTimer()
            {
                _enabled = true;
                Tick();
            }

            protected override void DisableTimer()
            {
                _enabled = false;
            }

            private void Tick()
            {
                new Handler(Looper.MainLooper).PostDelayed(() =>
                {
                    if (_enabled)
                    {
                        SendSignals(16);
                        Tick();
                    }
                }, 16);
            }
        }

        private sealed class AndroidDeviceInfo : DeviceInfo
        {
            private readonly double _density;

            public AndroidDeviceInfo(Context context)
            {
                _density = context.Resources.DisplayMetrics.Density;
                // Stays Portrait here; Xamarin.Forms updates it when the phone turns.
                CurrentOrientation = DeviceOrientation.Portrait;
            }

            /// <summary>
            /// Fixed here; Xamarin.Forms reads the display's pixel size.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2160);

            public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / _density, PixelScreenSize.Height / _density);

            public override double ScalingFactor => _density;
        }

        private sealed class ResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// Empty here; Xamarin.Forms fills it with the platform's text styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        private Application _application;

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");
            }
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Screen.Show(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _application?.SendStart();
        }
    }
}
