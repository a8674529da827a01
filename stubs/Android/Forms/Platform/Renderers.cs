// Stands in for the renderer base classes of the Xamarin.Forms Android platform: a renderer is
// created for an element on screen, gets it through SetElement (OnElementChanged), follows its
// property changes and drives the native view it creates.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Text;
using Android.Webkit;
using AView = Android.Views.View;
using AWebView = Android.Webkit.WebView;
using EditText = Android.Widget.EditText;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>
        /// The renderer of an element that has been on screen; null for an element without a
        /// registered renderer.
        /// </summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element) => _renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>
        /// Creates the registered renderer of the element once, with the activity as its context.
        /// </summary>
        internal static void CreateRenderer(VisualElement element, Context context)
        {
            if (_renderers.TryGetValue(element, out _))
            {
                return;
            }
            var type = Internals.Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                return;
            }
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
            _renderers.Add(element, renderer);
            renderer.SetElement(element);
        }
    }

    public class VisualElementRenderer<TElement> : AView, IVisualElementRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = element;
            // A null element throws NullReferenceException here; Xamarin.Forms throws
            // ArgumentNullException.
            element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        /// <summary>
        /// Nothing is laid out on the stand-in's screen, which prints the page instead.
        /// </summary>
        public void UpdateLayout()
        {
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        protected void SetNativeControl(TNativeView control)
        {
            // Only stored here; Xamarin.Forms also adds the control to this view.
            Control = control;
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                SetNativeControl(CreateNativeControl());
            }
            // Telephone gives ClassNumber here; Xamarin.Forms gives it ClassPhone.
            Control.InputType = e.NewElement.Keyboard == Keyboard.Numeric || e.NewElement.Keyboard == Keyboard.Telephone ? InputTypes.ClassNumber : InputTypes.ClassText;
        }
    }

    public class FormsWebChromeClient : WebChromeClient
    {
    }

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override AWebView CreateNativeControl() => new AWebView(Context);

        protected virtual FormsWebChromeClient GetFormsWebChromeClient() => new FormsWebChromeClient();

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                ((IWebViewController)e.OldElement).GoBackRequested -= OnGoBackRequested;
            }
            if (Control == null)
            {
                var webView = CreateNativeControl();
                webView.SetWebViewClient(new FormsWebViewClient(this));
                webView.SetWebChromeClient(GetFormsWebChromeClient());
                SetNativeControl(webView);
            }
            ((IWebViewController)e.NewElement).GoBackRequested += OnGoBackRequested;
        }

        private void OnGoBackRequested(object sender, EventArgs e)
        {
            Control.GoBack();
        }

        /// <summary>
        /// The page is loaded (or failed): the element learns its history and gets Navigated.
        /// </summary>
        private void OnPageFinished(string url, bool failed)
        {
            var controller = (IWebViewController)Element;
            controller.CanGoBack = Control.CanGoBack();
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, failed ? WebNavigationResult.Failure : WebNavigationResult.Success));
        }

        private sealed class FormsWebViewClient : WebViewClient
        {
            private readonly WebViewRenderer _renderer;
            private bool _failed;

            public FormsWebViewClient(WebViewRenderer renderer)
            {
                _renderer = renderer;
            }

            /// <summary>
            /// Android's matching overload also takes an integer error code before the description.
            /// </summary>
            public override void OnReceivedError(AWebView view, string description, string failingUrl)
            {
                _failed = true;
            }

            public override void OnPageFinished(AWebView view, string url)
            {
                _renderer.OnPageFinished(url, _failed);
                _failed = false;
            }
        }
    }

    public static class ContextExtensions
    {
        /// <summary>
        /// Device-independent units to pixels, by the screen's density.
        /// </summary>
        public static float ToPixels(this Context self, double dp) => (float)(dp * self.Resources.DisplayMetrics.Density);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>
    /// The tabs themselves are printed by the screen, which shows the TabbedPage's children.
    /// </summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context)
        {
        }
    }
}
