using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Platforms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Welcome3Page : ContentPage
    {
        public Welcome3Page()
        {
            InitializeComponent();
        }

        public bool Sim2Disabled
        {
            get
            {
                // Read fresh from the device service on each access; true when fewer than two
                // slots are reported.
                return EngineContext.Current.Resolve<IDeviceService>().GetSimSlotCount() < 2;
            }
        }

        private async void BackTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync(false);
        }

        private async void NextTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            IsBusy = true;

            try
            {
                string queueId = queueIdEntry.Text ?? string.Empty;
                // Slot comes from the SIM 1 frame's style. It is 1 only when that frame holds the
                // exact activeSimFrame resource, and 2 for any other style.
                int slot = sim1Frame.Style == Resources["activeSimFrame"] ? 1 : 2;

                // Only a ten-character id goes to the server; any other gets the alert below.
                if (!string.IsNullOrEmpty(queueId) && queueId.Length == 10)
                {
                    IGalraVexClient apiClient = EngineContext.Current.Resolve<IGalraVexClient>();
                    bool exists = await apiClient.ExistSettings(slot, queueId);
                    if (!exists)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppInfo.Name, "Invalid queue id!", "OK");
                    }
                    else
                    {
                        ISettingsService settingsService = EngineContext.Current.Resolve<ISettingsService>();

                        // Save queueid.
                        ApplicationSettings settings = EngineContext.Current.ApplicationSettings;
                        // Queue ID and run flag are stored for this slot only and saved before
                        // navigation and service start.
                        settings.SetQueueId(queueId, slot);
                        settings.SetShouldServiceRun(true, slot);
                        await settingsService.SaveSettings(settings);

                        // Send DeviceInfo to Server
                        System.Threading.Tasks.Task.Factory.StartNew(async () =>
                        {
                            await apiClient.SendDeviceInfo(slot);
                        });

                        // Navigate to Home
                        AppTabbedPage tabbedPage = new AppTabbedPage();
                        // The new home page goes in below the current root, and popping to root
                        // makes it the only page left, so the welcome steps drop out of the back
                        // stack.
                        Page rootPage = Navigation.NavigationStack[0];
                        Navigation.InsertPageBefore(tabbedPage, rootPage);
                        await Navigation.PopToRootAsync();

                        await System.Threading.Tasks.Task.Delay(2500);
                        StartStopService(true, slot);
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppInfo.Name, "Invalid queue id!", "OK");
                }
            }
            finally
            {
                // Clears the busy overlay even when a call above throws.
                IsBusy = false;
            }
        }

        private void SimTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // With fewer than two slots, taps on SIM 2 are ignored, so SIM 1 stays selected.
            if (Sim2Disabled)
            {
                if (sender == sim2Frame)
                {
                    return;
                }
            }

            // Exactly one frame gets the active style, which is what the slot lookup on submit
            // reads.
            sim1Frame.Style = sender == sim1Frame ? Resources["activeSimFrame"] as Style : Resources["simFrame"] as Style;
            sim2Frame.Style = sender == sim2Frame ? Resources["activeSimFrame"] as Style : Resources["simFrame"] as Style;
        }

        private async void CreateTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            await Browser.OpenAsync("http://www.sms-portal.example/login");
        }

        public static async System.Threading.Tasks.Task StartStopService(bool start, int slot)
        {
            IDeviceService deviceService = EngineContext.Current.Resolve<IDeviceService>();

            // Nothing is started or stopped when the device cannot run the task.
            if (!deviceService.CanSendSMSBackgroundTaskStart())
            {
                return;
            }

            bool isRuning = await deviceService.IsSendSMSBackgroundTaskRunning();
            string message = $"from app [slot:{slot}]";
            // Stop only a running task and start only a stopped one; any other combination does
            // nothing.
            if (!start && isRuning)
            {
                await deviceService.StopSendSMSBackgroundTask(message);
            }
            else if (start && !isRuning)
            {
                await deviceService.StartSendSMSBackgroundTask(message);
                // The checker is scheduled only after a fresh start.
                deviceService.ScheduleTaskChecker();
            }
        }
    }
}
