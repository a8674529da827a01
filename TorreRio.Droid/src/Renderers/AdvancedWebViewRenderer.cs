/*
 * Android renderer for AdvancedWebView that enables JavaScript, installs a chrome client for
 * multi-file selection, and loads the element's Url whenever that property changes. In
 * OnElementChanged the renderer passes the hosting Activity to the client. When the page asks for
 * files, the client registers a result callback with CustomActivityResultCallbackRegistry and
 * starts a chooser under the returned request code. It then turns the result intent into a URI
 * array for the page. Each client tracks its own request codes and unregisters them when it is
 * disposed.
 */
using TorreRio.Controls;
using TorreRio.Core.Helpers;
using TorreRio.Droid.Renderers;
using Android.Content;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdvancedWebView), typeof(AdvancedWebViewRenderer))]

namespace TorreRio.Droid.Renderers
{
    public class AdvancedWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Null until the base class asks for a chrome client, which is why OnElementChanged uses a
        /// null-conditional call.
        /// </summary>
        AdvancedWebChromeClient _advancedWebChromeClient;

        public AdvancedWebViewRenderer(Context context) : base(context)
        {
        }

        protected override Android.Webkit.WebView CreateNativeControl()
        {
            var nativeWebView = base.CreateNativeControl();
            nativeWebView.Settings.JavaScriptEnabled = true;
            nativeWebView.Settings.SetPluginState(Android.Webkit.WebSettings.PluginState.On);
            // Scripts of file URLs keep to their own origin.
            nativeWebView.Settings.AllowUniversalAccessFromFileURLs = false;

            return nativeWebView;
        }

        protected override FormsWebChromeClient GetFormsWebChromeClient()
        {
            _advancedWebChromeClient = new AdvancedWebChromeClient();
            return _advancedWebChromeClient;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Without an Activity context the client declines file choosers by returning false.
            _advancedWebChromeClient?.SetContext(this.Context);
        }

        protected override async void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (!(Element is AdvancedWebView webView))
                return;

            // Only Url changes are handled here, and every other property is left to the base
            // handler above.
            if (e.PropertyName == "Url")
            {
                // A null Url becomes empty, which fails the absolute-URI check below, so nothing
                // is loaded.
                var url = await GetUrl() ?? "";

                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                    return;
                Control.LoadUrl(url);
            }
        }

        private async Task<string> GetUrl()
        {
            // Returns empty for other element types, and the Task wrapper completes synchronously.
            if (!(Element is AdvancedWebView webView))
                return string.Empty;

            return await Task.FromResult(webView.Url);
        }
    }

    class AdvancedWebChromeClient : FormsWebChromeClient
    {
        /// <summary>
        /// Per instance, so disposing one web view's client unregisters only its own request codes.
        /// </summary>
        private readonly List<int> _requestCodes = new List<int>();
        /// <summary>
        /// Stays null when SetContext receives a Context that is not an Activity.
        /// </summary>
        private Android.App.Activity _activity;

        public void SetContext(Context context)
        {
            _activity = context as Android.App.Activity;
        }

        public override bool OnShowFileChooser(Android.Webkit.WebView webView, Android.Webkit.IValueCallback filePathCallback, Android.Webkit.WebChromeClient.FileChooserParams fileChooserParams)
        {
            // Returning true tells the WebView that the callback will be answered later, and the
            // chooser intent is built from the page's file chooser parameters.
            return ChooseMultipleFile(filePathCallback, fileChooserParams.CreateIntent(), fileChooserParams.Title);
        }

        protected bool ChooseMultipleFile(Android.Webkit.IValueCallback filePathCallback, Android.Content.Intent intent, string title)
        {
            if (_activity == null)
            {
                return false;
            }

            // Multiple selection is requested whatever the page asked for.
            intent.PutExtra(Android.Content.Intent.ExtraAllowMultiple, true);

            // The registry returns the request code that routes this activity's result back to the
            // lambda.
            int requestCode = CustomActivityResultCallbackRegistry.RegisterActivityResultCallback
                (
                    (resultCode, intentData) =>
                    {
                        if (filePathCallback == null)
                        {
                            return;
                        }
                        var result = ParseMultipleResult(resultCode, intentData);
                        // The WebView waits for one OnReceiveValue per chooser, and a cancelled
                        // pick delivers an empty array.
                        filePathCallback.OnReceiveValue(result);
                    }
                );
            // Kept so that disposal can unregister callbacks whose result never arrived.
            _requestCodes.Add(requestCode);

            _activity.StartActivityForResult(Android.Content.Intent.CreateChooser(intent, title), requestCode);
            return true;
        }

        protected virtual Java.Lang.Object ParseMultipleResult(Android.App.Result resultCode, Android.Content.Intent data)
        {
            List<Android.Net.Uri> results = new List<Android.Net.Uri>();
            // Any result other than Ok, for example Canceled, yields an empty array.
            if (resultCode == Android.App.Result.Ok)
            {
                // A single pick arrives in Data, while several picks arrive in ClipData with Data
                // left null.
                if (data?.Data != null)
                {
                    results.Add(data.Data);
                }
                else if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean && data?.ClipData != null)
                {
                    for (int i = 0; i < data.ClipData.ItemCount; i++)
                    {
                        var item = data.ClipData.GetItemAt(i);
                        results.Add(item.Uri);
                    }
                }
            }
            // The managed Uri array is converted to a Java object on return, the form the file
            // path callback receives.
            return results.ToArray();
        }

        public void UnregisterMultipleCallbacks()
        {
            // With no Activity this returns early, and the recorded codes stay registered.
            if (_requestCodes == null || _requestCodes.Count == 0 || _activity == null)
            {
                return;
            }
            foreach (var requestCode in _requestCodes)
            {
                CustomActivityResultCallbackRegistry.UnregisterActivityResultCallback(requestCode);
            }
            _requestCodes.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only a managed dispose unregisters, so the finalizer path leaves the registry
                // untouched.
                UnregisterMultipleCallbacks();
            }
            base.Dispose(disposing);
        }
    }
}
