// Stands in for android.graphics (Color, Paint) and its drawables: what a renderer draws a view's
// background with.
using Android.Graphics.Drawables.Shapes;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public int ToArgb() => A << 24 | R << 16 | G << 8 | B;

        public override string ToString() => $"#{ToArgb():X8}";
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style
        {
            Fill,
            Stroke,
            FillAndStroke
        }

        private Style _style = Style.Fill;

        /// <summary>
        /// Starts with all channels zero (transparent), whereas a new Android Paint starts opaque
        /// black.
        /// </summary>
        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public Style GetStyle() => _style;

        public void SetStyle(Style style)
        {
            _style = style;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shape s)
        {
            Shape = s;
        }

        public Shape Shape { get; }

        public Paint Paint { get; } = new Paint();
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
    }

    public class RectShape : Shape
    {
    }
}
