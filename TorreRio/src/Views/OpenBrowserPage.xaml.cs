/*
 * Opens the system browser when the page's button is clicked, either to a URI given at
 * construction or to a fixed help address. For the help address, device and app details are
 * serialized to JSON with a Base64JsonConverter, URL-encoded and added as a "device" query
 * parameter.
 */
using TorreRio.Core;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Platforms;
using Newtonsoft.Json;
using System;
using System.Web;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenBrowserPage : ContentPage
    {
        public enum Mode
        {
            URL = 0,
            HELP
        }

        string _isBusyText;

        public string IsBusyText
        {
            get { return _isBusyText; }
            set { _isBusyText = value; OnPropertyChanged(); }
        }

        public Mode CurrentMode { get; }

        private Uri _browserUri { get; set; }

        public OpenBrowserPage()
        {
            InitializeComponent();
        }

        public OpenBrowserPage(Mode mode)
        {
            InitializeComponent();

            this.CurrentMode = mode;
        }

        /// <summary>
        /// This constructor leaves CurrentMode at its default value, URL (0), so a click opens the
        /// URI passed here.
        /// </summary>
        public OpenBrowserPage(string title, Uri uri)
        {
            InitializeComponent();

            Title = title;
            this._browserUri = uri;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            switch (this.CurrentMode)
            {
                // Any value outside the named modes falls through to the URL case.
                default:
                case Mode.URL:
                    await Browser.OpenAsync(this._browserUri);
                    break;
                case Mode.HELP:
                    await Browser.OpenAsync(GetHelpUri());
                    break;
            }
        }

        public static Uri GetHelpUri()
        {
            var uri = new Uri("http://help.galravex.example");

            // Any exception while resolving the device service or serializing is swallowed, so the
            // caller gets the bare help address instead.
            try
            {
                var deviceService = EngineContext.Current.Resolve<IDeviceService>();
                var json = JsonConvert.SerializeObject(new
                {
                    DeviceId = deviceService.GetDeviceId(),
                    DeviceInfo = deviceService.GetDeviceManufacturer(),
                    DeviceModel = deviceService.GetDeviceModel(),
                    AppVersion = deviceService.GetAppVersion(),
                    OSVersion = deviceService.GetOSVersion()
                }, Formatting.None, new Base64JsonConverter());

                // Resolving a relative reference that starts with "?" keeps the base address and
                // path and replaces only the query.
                uri = new Uri(uri, $"?device={HttpUtility.UrlEncode(json)}");
            }
            catch
            {
            }

            return uri;
        }
    }
}
