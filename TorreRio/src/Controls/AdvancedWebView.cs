using Xamarin.Forms;

namespace TorreRio.Controls
{
    /// <summary>
    /// WebView loaded through Url: the renderer loads each absolute address set here.
    /// </summary>
    public class AdvancedWebView : WebView
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create("Url", typeof(string), typeof(AdvancedWebView), null);

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }
    }
}
