/*
 * Records the usage agreement as accepted when this popup is dismissed, whether by the next button
 * or by tapping outside it. The next path also closes the popup, moves the tabbed main page to the
 * help tab and opens the device's battery optimization settings.
 */
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Platforms;
using TorreRio.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatteryManagementPopupPage
    {
        public BatteryManagementPopupPage()
        {
            InitializeComponent();
        }

        private async void NextTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Saved first, so the agreement is stored before any navigation happens.
            await SetAgreeStatus();

            await PopupNavigation.Instance.PopAsync();

            // This is null when the main page is not a NavigationPage or its root is not an
            // AppTabbedPage, and then neither the help tab nor the settings screen is shown.
            AppTabbedPage tabbedPage = (Application.Current.MainPage as NavigationPage)?.RootPage as AppTabbedPage;
            if (tabbedPage != null)
            {
                tabbedPage.NavigateToPage(GlobalTabMenuItemType.HELP);
                await EngineContext.Current.Resolve<IDeviceService>().ShowIgnoreBatteryOptimizationSettings();
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // This override cannot await, so it blocks until the agreement is saved before the
            // base class closes the popup; the save runs off the UI thread, which it may need.
            Task.Run(SetAgreeStatus).Wait();
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Reads the stored agreement, sets Agree and writes it back, so repeated calls just store
        /// true again.
        /// </summary>
        private async Task SetAgreeStatus()
        {
            var settingsService = EngineContext.Current.Resolve<ISettingsService>();
            var agreement = await settingsService.GetSettings<Core.Models.UsageAgreement>();
            agreement.Agree = true;
            await settingsService.SaveSettings(agreement);
        }
    }
}
