/*
 * Android renderer for AdvancedEntry that styles the native EditText once it exists. It converts
 * the element's padding from device-independent units to pixels, applies a border drawable through
 * RendererExtensions.SetBorder, and then requests a relayout.
 */
using TorreRio.Controls;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdvancedEntry), typeof(TorreRio.Droid.Renderers.AdvancedEntryRenderer))]

namespace TorreRio.Droid.Renderers
{
    public class AdvancedEntryRenderer : EntryRenderer
    {
        public AdvancedEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            // A null NewElement, which occurs on detach, also ends here.
            if (!(e.NewElement is AdvancedEntry element))
            {
                return;
            }

            // ToPixels scales by screen density, so a padding of 10 at density 2.0 gives 20 px,
            // and the int cast drops fractions.
            var top = (int)Context.ToPixels(element.Padding.Top);
            var bottom = (int)Context.ToPixels(element.Padding.Bottom);
            var left = (int)Context.ToPixels(element.Padding.Left);
            var right = (int)Context.ToPixels(element.Padding.Right);

            Control.SetPadding(left, top, right, bottom);

            // Padding and border are read only here, when an element is attached.
            Control.SetBorder(element.BorderStyle, element.BorderColor, element.BorderWidth);

            UpdateLayout();
        }
    }
}
