/*
 * Extends the Xamarin.Forms text entry with four bindable values: border style, border width,
 * border color and padding. Each one binds two-way unless a binding says otherwise. The class only
 * stores these values through GetValue and SetValue and draws nothing itself.
 */
using Xamarin.Forms;

namespace TorreRio.Controls
{
    public class AdvancedEntry : Entry
    {
        /// <summary>
        /// When unset, the values are BorderStyleType.DEFAULT, a width of 1.0, black, and zero
        /// padding on all four sides.
        /// </summary>
        public static readonly BindableProperty BorderStyleProperty = BindableProperty.Create("BorderStyle", typeof(BorderStyleType), typeof(AdvancedEntry), BorderStyleType.DEFAULT, BindingMode.TwoWay);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(double), typeof(AdvancedEntry), 1.0, BindingMode.TwoWay);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(AdvancedEntry), Color.Black, BindingMode.TwoWay);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(AdvancedEntry), new Thickness(0, 0, 0, 0), BindingMode.TwoWay);

        public BorderStyleType BorderStyle
        {
            get { return (BorderStyleType)GetValue(BorderStyleProperty); }
            set { SetValue(BorderStyleProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        /// <summary>
        /// Declared with new, so it hides any inherited member of the same name. Code that holds
        /// this control as a base type reaches that member, not this one.
        /// </summary>
        public new Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public new Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }
    }
}
