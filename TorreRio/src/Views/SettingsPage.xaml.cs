using System;
using TorreRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        private readonly MainPageModel _model;
        private bool _appeared;

        public SettingsPage()
        {
            InitializeComponent();

            _model = new MainPageModel();
            BindingContext = _model;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Run adds a timer on each call, so it is started on the first appearance only.
            if (!_appeared)
            {
                _appeared = true;
                _model.Run();
            }
        }

        private async void LogsButton_Clicked(object sender, EventArgs e)
        {
            // Modal, because LogsPage's Back pops a modal page; the NavigationPage gives it the
            // toolbar that holds Back.
            await Navigation.PushModalAsync(new NavigationPage(new LogsPage()));
        }
    }
}
