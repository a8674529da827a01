/*
 * Shows a web page inside the app: the constructor stores the address, and the first appearance
 * (or an explicit InitSetup call) loads it once. The page stays busy until the view reports that
 * navigation finished. Back presses step through the web view's history before leaving the page.
 */
using System;
using TorreRio.Controls;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowserViewerPage : ContentPage
    {
        private bool _init;
        private Uri _browserUri { get; set; }

        /// <summary>
        /// When false, the caller must call InitSetup itself.
        /// </summary>
        public bool InitSetupOnAppearing { get; set; }= true;

        public BrowserViewerPage()
        {
            InitializeComponent();
        }

        public BrowserViewerPage(string title, Uri uri)
        {
            InitializeComponent();

            Title = title;
            _browserUri = uri;

            webView.Navigated += WebView_Navigated;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (InitSetupOnAppearing) InitSetup();
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Cleared whatever the navigation result, including failures.
            IsBusy = false;
        }

        public void InitSetup()
        {
            // Stops a reappearing page from reloading and losing its browsing position.
            if (_init) return;

            _init = true;

            IsBusy = true;

            webView.Url = _browserUri.ToString();
        }

        protected override bool OnBackButtonPressed()
        {

            if (webView.CanGoBack)
            {
                webView.GoBack();

                // Returning true consumes the back press, so the page stays open.
                return true;
            }
            else return base.OnBackButtonPressed();
        }
    }
}
