/*
 * Code-behind for a compiled XAML content view; its constructor only loads the view's markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreRio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarHeaderView : ContentView
    {
        public BarHeaderView()
        {
            InitializeComponent();
        }
    }
}
