/*
 * Sets up the Xamarin.Forms app: initializes the engine context, logs startup, schedules the
 * device task checker, then chooses the first page by whether any slot is set in the settings.
 */
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;
using TorreRio.Views;
using Xamarin.Forms;

namespace TorreRio
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Must run before the Resolve calls below, which read EngineContext.Current.
            EngineContext.Initialize();

            var logger = EngineContext.Current.Resolve<ILogger>();
            logger.Debug(0, "Application start");

            EngineContext.Current.Resolve<IDeviceService>().ScheduleTaskChecker();
            logger.Debug(0, "Task scheduled");

            Page startPage;
            // With no slot set, the user starts at Welcome1Page; otherwise at AppTabbedPage.
            if (!EngineContext.Current.ApplicationSettings.IsAnySlotSet())
            {
                startPage = new Welcome1Page();
            }
            else
            {
                startPage = new AppTabbedPage();
            }

            logger.Debug(0, "Main page selected");
            // The NavigationPage wrapper gives the start page a stack onto which later pages can
            // be pushed.
            MainPage = new NavigationPage(startPage);
        }

        public bool Test()
        {
            return true;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
