/*
 * A welcome-screen step where a back tap pops this page and a next tap pushes Welcome3Page, both
 * without animation, with a brief busy state first.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreRio.Core.Entities.Sys;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Welcome2Page : ContentPage
    {
        public Welcome2Page()
        {
            InitializeComponent();
        }

        async void BackTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync(false);
        }

        async void NextTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // IsBusy is set before the 250 ms delay so the page shows as busy before the next page
            // is pushed.
            IsBusy = true;
            try
            {
                //for indication
                await Task.Delay(250);
                await Navigation.PushAsync(new Welcome3Page(), false);
            }    
            finally
            {
                // Cleared in finally so that a push that throws still leaves the page not busy.
                IsBusy = false;
            }
        }
    }
}
