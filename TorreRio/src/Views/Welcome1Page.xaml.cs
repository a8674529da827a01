/*
 * Code-behind for a welcome page: three tap handlers open register or login pages in the system
 * browser, and the fourth moves to the next welcome page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Welcome1Page : ContentPage
    {
        public Welcome1Page()
        {
            InitializeComponent();
        }

        async void LinkTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync("http://www.galravex.example/register");
        }

        async void CreateTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Opens the same register page as the link handler.
            await Browser.OpenAsync("http://www.galravex.example/register");
        }

        async void LogInTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync("http://www.galravex.example/login");
        }

        async void NextTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            IsBusy = true;
            // Passing false pushes without animation; IsBusy stays true until this push finishes.
            await Navigation.PushAsync(new Welcome2Page(), false);
            IsBusy = false;
        }
    }
}
