using System;
using System.Threading.Tasks;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services.Platforms;
using TorreRio.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : ContentPage
    {
        /// <summary>
        /// The slot MainPageModel shows, so the button acts on the task the page reports.
        /// </summary>
        private const int Slot = 1;

        private readonly MainPageModel _model;
        private bool _appeared;

        public OverviewPage()
        {
            InitializeComponent();

            _model = new MainPageModel();
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Run adds a timer on each call, so it is started on the first appearance only, and the
            // battery notice is offered once per page.
            if (_appeared)
            {
                return;
            }

            _appeared = true;
            _model.Run();

            var agreement = await EngineContext.Current.Resolve<ISettingsService>().GetSettings<UsageAgreement>();
            if (!agreement.Agree)
            {
                await PopupNavigation.Instance.PushAsync(new BatteryManagementPopupPage());
            }
        }

        private async void StartStopButton_Clicked(object sender, EventArgs e)
        {
            // The button shows START while the task is stopped, so a tap does what it says.
            bool start = !_model.IsJobRunning;

            // CanSendSMSBackgroundTaskStart reads the flag, so a start saves it first and a stop
            // after the task has stopped.
            if (start)
            {
                await SaveShouldServiceRun(true);
            }
            await Welcome3Page.StartStopService(start, Slot);
            if (!start)
            {
                await SaveShouldServiceRun(false);
            }

            // Refreshed now rather than on the next timer tick, so the button flips at once.
            _model.IsJobRunning = await EngineContext.Current.Resolve<IDeviceService>().IsSendSMSBackgroundTaskRunning();
        }

        private async Task SaveShouldServiceRun(bool value)
        {
            ApplicationSettings settings = EngineContext.Current.ApplicationSettings;
            settings.SetShouldServiceRun(value, Slot);
            await EngineContext.Current.Resolve<ISettingsService>().SaveSettings(settings);
        }
    }
}
