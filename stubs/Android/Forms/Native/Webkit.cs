// Stands in for android.webkit: the WebView, which loads a page over the phone's network (the
// process's HTTP proxy) and reports it loaded to its client, its settings, and the chrome client
// that a page's file input asks for a file chooser.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings : Java.Lang.Object
    {
        public enum PluginState
        {
            On,
            OnDemand,
            Off
        }

        private PluginState _pluginState = PluginState.Off;

        public bool JavaScriptEnabled { get; set; }

        public bool AllowUniversalAccessFromFileURLs { get; set; }

        public PluginState GetPluginState() => _pluginState;

        public void SetPluginState(PluginState state)
        {
            _pluginState = state;
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        /// <summary>
        /// The page could not be had; OnPageFinished follows.
        /// </summary>
        public virtual void OnReceivedError(WebView view, string description, string failingUrl)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        /// <summary>
        /// False turns the pick down, and the page's input stays empty.
        /// </summary>
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public class FileChooserParams : Java.Lang.Object
        {
            internal FileChooserParams(string title)
            {
                Title = title;
            }

            public string Title { get; }

            /// <summary>
            /// The intent that opens the phone's file picker.
            /// </summary>
            public Intent CreateIntent() => new Intent("android.intent.action.GET_CONTENT");
        }
    }

    public class WebView : Android.Views.View
    {
        // HttpClient takes the process's proxy (http_proxy, or HttpClient.DefaultProxy), which is
        // the stand-in phone's network.
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly List<string> _history = new List<string>();
        private WebViewClient _client;
        private WebChromeClient _chromeClient;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        /// <summary>
        /// The loaded page's title; null while loading.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Why the last page failed to load; null when it loaded.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// The files that the page's file input holds, as the chooser handed them back.
        /// </summary>
        public IReadOnlyList<string> ChosenFiles { get; private set; } = new string[0];

        public void SetWebViewClient(WebViewClient client)
        {
            _client = client;
        }

        public void SetWebChromeClient(WebChromeClient client)
        {
            _chromeClient = client;
        }

        public void LoadUrl(string url)
        {
            _history.Add(url);
            Load(url);
        }

        public bool CanGoBack() => _history.Count > 1;

        public void GoBack()
        {
            if (!CanGoBack())
            {
                return;
            }
            _history.RemoveAt(_history.Count - 1);
            Load(_history[_history.Count - 1]);
        }

        /// <summary>
        /// A touch on the page's file input: the chrome client is asked to show a chooser.
        /// </summary>
        internal bool ShowFileChooser() => _chromeClient != null && _chromeClient.OnShowFileChooser(this, new FilePathCallback(this), new WebChromeClient.FileChooserParams(null));

        private void Load(string url)
        {
            Url = url;
            Title = null;
            Error = null;
            var mainThread = new Handler(Looper.MainLooper);
            Task.Run(async () =>
            {
                string title = null, error = null;
                try
                {
                    using (var response = await _http.GetAsync(url))
                    {
                        string html = await response.Content.ReadAsStringAsync();
                        title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value.Trim();
                        error = response.IsSuccessStatusCode ? null : $"HTTP {(int)response.StatusCode}";
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                mainThread.Post(() =>
                {
                    // A newer load replaced this one.
                    if (Url != url)
                    {
                        return;
                    }
                    Title = title;
                    Error = error;
                    if (error != null)
                    {
                        _client?.OnReceivedError(this, error, url);
                    }
                    _client?.OnPageFinished(this, url);
                });
            });
        }

        private sealed class FilePathCallback : Java.Lang.Object, IValueCallback
        {
            private readonly WebView _view;

            public FilePathCallback(WebView view)
            {
                _view = view;
            }

            public void OnReceiveValue(Java.Lang.Object value)
            {
                _view.ChosenFiles = ((Java.Lang.Object[])value)?.Select(u => u.ToString()).ToList() ?? new List<string>();
            }
        }
    }
}
