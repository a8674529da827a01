/*
 * Extension methods that style an Android EditText from Xamarin.Forms values. Padding in
 * device-independent units is scaled by screen density, and a border style becomes either no
 * background or a stroked rectangle drawable. Both methods return the same control, so calls can
 * be chained.
 */
using TorreRio.Controls;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Text;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TorreRio.Droid.Renderers
{
    public static class RendererExtensions
    {
        public static T SetPadding<T>(this T control, Thickness padding) where T : EditText
        {
            var density = Android.App.Application.Context.Resources.DisplayMetrics.Density;
            // At density 2.0 a Thickness of 8 gives 16 px per side, and the cast truncates, so 3
            // at density 1.5 gives 4.
            control.SetPadding((int)(padding.Left * density), (int)(padding.Top * density), (int)(padding.Right * density), (int)(padding.Bottom * density));
            return control;
        }

        public static T SetBorder<T>(this T control, BorderStyleType type, Xamarin.Forms.Color color, double width) where T : EditText
        {
            switch (type)
            {
                case BorderStyleType.None:
                    // A null background also removes the platform's default underline.
                    control.Background = null;
                    break;

                // Underline, Box and any unlisted value all draw the same full rectangle outline.
                case BorderStyleType.Underline:
                case BorderStyleType.Box:
                default:
                    var density = Android.App.Application.Context.Resources.DisplayMetrics.Density;                    
                    var gradient = new ShapeDrawable(new RectShape());
                    gradient.Paint.Color = color.ToAndroid();
                    gradient.Paint.SetStyle(Paint.Style.Stroke);
                    // A width of 1 at density 2.75 gives 2.75, which the cast stores as 2.
                    gradient.Paint.StrokeWidth = (int)(width * density);

                    control.Background = gradient;
                    break;
            }

            return control;
        }
    }
}
