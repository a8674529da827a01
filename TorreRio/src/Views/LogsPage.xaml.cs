/*
 * A modal page that lists the logger's entries, clears or reloads them, and sends them all to a
 * remote client as one error-level record. The appearing, clear, reload and send paths each end by
 * calling LoadLogs, which replaces the list's items with a fresh read from the logger.
 */
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogsPage : ContentPage
    {
        public LogsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance, so entries written while the page was hidden are shown.
            LoadLogs();
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void LoadLogs()
        {
            // The logger is resolved anew on each call, and the list is bound straight to what
            // ReadAll returns.
            var logger = EngineContext.Current.Resolve<ILogger>();

            var lines = logger.ReadAll();
            listView.ItemsSource = lines;
        }

        private void ClearButton_Clicked(object sender, EventArgs e)
        {
            var logger = EngineContext.Current.Resolve<ILogger>();
            logger.ClearAll();
            LoadLogs();
        }

        private void ReloadButton_Clicked(object sender, EventArgs e)
        {
            LoadLogs();
        }

        private async void SendButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var deviceService = EngineContext.Current.Resolve<IDeviceService>();

                var slot = 0;

                // Picks the lowest-numbered configured slot, counting from 1; for example, with
                // two slots where only slot 2 is set, slot becomes 2. Zero means no slot was
                // found.
                for (int i = 1; i <= deviceService.GetSimSlotCount(); i++)
                {
                    if (EngineContext.Current.ApplicationSettings.IsSlotSet(i))
                    {
                        slot = i;
                        break;
                    }
                }

                if (slot == 0)
                {
                    await DisplayAlert("Warning", "No active slot!", "OK");
                    return;
                }

                var logger = EngineContext.Current.Resolve<ILogger>();

                // Joins all entries with a blank line between them, so the server receives one
                // record instead of one per entry.
                var log = string.Join(Environment.NewLine + Environment.NewLine, logger.ReadAll());

                var galraVexClient = EngineContext.Current.Resolve<IGalraVexClient>();

                var result = await galraVexClient.LogInnerTask(
                    slot,
                    new LogRequestData[]
                    {
                        new LogRequestData
                        {
                            Level = LogLevel.Error,
                            Message = log,
                            TimeStamp = DateTime.Now
                        }
                    });

                // The log is cleared only after a confirmed send; a false result is thrown so it
                // reaches the same failure alert as other errors.
                if (result)
                {
                    logger.ClearAll();
                    await DisplayAlert("Success", "Diagnostic log sent successfully!", "OK");
                }
                else
                    throw new Exception();
            }
            catch
            {
                await DisplayAlert("Fail", "Diagnostic log was not sent!", "OK");
            }
            finally
            {
                // Runs after success, after failure and after the no-slot early return.
                LoadLogs();
            }            
        }
    }
}
