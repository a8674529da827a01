// Stands in for android.view.View, android.widget.EditText and android.text.InputTypes: the native
// views that the renderers create, holding what the renderers set on them (padding, background,
// the keyboard's input type).
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        /// <summary>
        /// Null draws nothing behind the view.
        /// </summary>
        public Drawable Background { get; set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context)
        {
        }

        public Android.Text.InputTypes InputType { get; set; } = Android.Text.InputTypes.ClassText;
    }
}

namespace Android.Text
{
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2
    }
}
