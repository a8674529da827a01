/*
 * Registers an AppCompat renderer for AppTabbedPage whose element-changed handler only calls the
 * base class, so tabs keep the stock Xamarin.Forms behavior.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TorreRio.AppTabbedPage), typeof(TorreRio.Droid.Renderers.AdvancedTabbedPageRenderer))]


namespace TorreRio.Droid.Renderers
{
    public class AdvancedTabbedPageRenderer : TabbedPageRenderer
    {
        public AdvancedTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
        }
    }
}
