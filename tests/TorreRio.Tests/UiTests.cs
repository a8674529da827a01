using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.StandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreRio.Controls;
using TorreRio.Core;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;
using TorreRio.Droid.BackgroundServices;
using TorreRio.Models;
using TorreRio.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorreRio.Tests
{
    /// <summary>
    /// The UI on the stand-in phone's screen, driven by the screen's commands as a user would. Each
    /// test sets the slot, the battery agreement and the service state it needs, then launches the
    /// app anew, since the engine and the phone serve the whole process.
    /// </summary>
    public class UiTests : IDisposable
    {
        public UiTests()
        {
            PhoneFixture.Ensure();
            ServerFixture.Ensure();
        }

        /// <summary>
        /// Leaves slot 1 unset and the background service stopped, as the other tests expect.
        /// </summary>
        public void Dispose()
        {
            Reset(null).Wait();
        }

        private static async Task Reset(string queueId)
        {
            var settings = EngineContext.Current.ApplicationSettings;
            settings.SetQueueId(queueId, 1);
            // The service is marked as not to run and this is saved before it is stopped.
            settings.SetShouldServiceRun(false, 1);
            await EngineContext.Current.Resolve<ISettingsService>().SaveSettings(settings);
            await PhoneFixture.StopService();
        }

        /// <summary>
        /// Slot 1 paired with the queue (none when null), the background service stopped, then the
        /// app's activity closed and started again from the launcher.
        /// </summary>
        private static async Task Launch(string queueId, bool agreed = true)
        {
            await Reset(queueId);
            var settingsService = EngineContext.Current.Resolve<ISettingsService>();
            // A false Agree makes the app show the battery popup on launch.
            var agreement = await settingsService.GetSettings<UsageAgreement>();
            agreement.Agree = agreed;
            await settingsService.SaveSettings(agreement);
            Phone.CurrentActivity = null;
            Phone.LaunchApp();
        }

        private static async Task<string> NewQueue()
        {
            var queueId = ServerFixture.NewQueueId();
            await ServerFixture.CreateQueue(queueId);
            return queueId;
        }

        private static void Do(string command, string expected)
        {
            // Only the start of the screen's reply is checked, since the rest can vary.
            Assert.StartsWith(expected, Screen.Execute(command));
        }

        /// <summary>
        /// What the phone's browser is asked to open while the command runs.
        /// </summary>
        private static string BrowserAddress(string command)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Screen.Execute(command);
            }
            finally
            {
                // Restored in finally, so a failing command doesn't leave the console redirected.
                Console.SetOut(console);
            }
            // Takes the last "[browser] " line and drops its 10-character prefix to leave the
            // address.
            return output.ToString().Split('\n').Select(l => l.Trim()).Last(l => l.StartsWith("[browser] ")).Substring(10);
        }

        private static void OpenWelcome3()
        {
            Screen.WaitFor("[I know my Queue ID]");
            Do("tap I know my Queue ID", "tapped");
            Screen.WaitFor("Permission settings");
            Do("tap Agree and continue", "tapped");
            Screen.WaitFor("Queue ID settings");
        }

        [Fact]
        public async Task Start_ShowsWelcome1WithoutASlot_AndTheTabsWithOne()
        {
            await Launch(null);
            Screen.WaitFor("[I know my Queue ID]");
            Assert.IsType<Welcome1Page>(Screen.CurrentPage);

            await Launch(await NewQueue());
            Assert.Contains("tabs: *Overview* | Sync | Statistics | Help | Settings", Screen.WaitFor("tabs:"));
            Assert.IsType<OverviewPage>(Screen.CurrentPage);
        }

        [Fact]
        public async Task Welcome_RefusesAnUnknownQueue_ThenPairsAKnownOne()
        {
            var queueId = await NewQueue();
            await Launch(null);
            OpenWelcome3();

            // Ten digits but unknown to the server, so it is refused.
            Do("enter 1 0000000001", "entered");
            Do("tap Agree and continue", "tapped");
            Screen.WaitFor("Invalid queue id!");
            Do("reply OK", "pressed");
            // An id of another length is refused even where the server knows it.
            await ServerFixture.CreateQueue("12345");
            Do("enter 1 12345", "entered");
            Do("tap Agree and continue", "tapped");
            Screen.WaitFor("Invalid queue id!");
            Do("reply OK", "pressed");
            // After both refusals the page stays open and no slot has been set.
            Assert.IsType<Welcome3Page>(Screen.CurrentPage);
            Assert.False(EngineContext.Current.ApplicationSettings.IsAnySlotSet());

            // SIM 2 is disabled on a one-SIM phone, so the queue goes to SIM 1.
            Do("tap SIM 2", "tapped");
            Do($"enter 1 {queueId}", "entered");
            Do("tap Agree and continue", "tapped");
            Screen.WaitFor("tabs: *Overview*");
            Assert.Equal(queueId, EngineContext.Current.ApplicationSettings.GetQueueId(1));
            // A device entry on the queue shows that the phone sent its device info after pairing.
            PhoneFixture.WaitUntil(() => ((JArray)ServerFixture.Queue(queueId)["Devices"]).Count > 0);
            PhoneFixture.WaitUntil(() => Phone.IsServiceRunning(typeof(EndlessService)));
        }

        [Fact]
        public async Task Overview_StartsAndStopsTheService_AndEditsTheQueueId()
        {
            await Launch(await NewQueue());
            Screen.WaitFor("[START]");

            Do("tap START", "tapped");
            Screen.WaitFor("[STOP]");
            Assert.True(Phone.IsServiceRunning(typeof(EndlessService)));
            Do("tap STOP", "tapped");
            Screen.WaitFor("[START]");
            Assert.False(Phone.IsServiceRunning(typeof(EndlessService)));

            // A queue the server knows, so the device info sent after the edit is taken.
            var queueId = await NewQueue();
            Do("tap EDIT", "tapped");
            Screen.WaitFor("--- prompt: Edit queue id ---");
            Do($"prompt {queueId}", "entered");
            // The shown id keeps the first two digits and those from index 8 on. For 1234567890
            // that is "12******90".
            Screen.WaitFor($"Queue ID  {queueId.Substring(0, 2)}******{queueId.Substring(8)}");
            Assert.Equal(queueId, EngineContext.Current.ApplicationSettings.GetQueueId(1));
            PhoneFixture.WaitUntil(() => ((JArray)ServerFixture.Queue(queueId)["Devices"]).Count > 0);
        }

        [Fact]
        public void MenuItemCollection_TellsWhenItGainsOrLosesItems()
        {
            var items = new MenuItemCollection<GlobalTabMenuItemType>();
            var hasItems = new List<bool>();
            // Records HasItems at each change, so the list holds one value per change.
            items.PropertyChanged += (s, e) => hasItems.Add(items.HasItems);

            items.Add(GlobalTabMenuModel.Items[0]);
            items.Clear();

            Assert.Equal(new[] { true, false }, hasItems);
        }

        [Fact]
        public async Task Help_OpensTheHelpAddressWithTheDeviceInfo()
        {
            await Launch(await NewQueue());
            Screen.WaitFor("tabs:");
            Do("tab Help", "picked");
            Screen.WaitFor("[Open in browser]");

            var address = new Uri(BrowserAddress("tap Open in browser"));

            Assert.Equal("help.galravex.example", address.Host);
            // The device info reads back through its converter, as a typed value.
            var device = JsonConvert.DeserializeObject<Dictionary<string, string>>(HttpUtility.ParseQueryString(address.Query)["device"], new Base64JsonConverter());
            Assert.Equal(EngineContext.Current.Resolve<IDeviceService>().GetDeviceId(), device["DeviceId"]);
        }

        [Fact]
        public async Task SyncAndStatistics_LoadTheirPageWhenTheirTabIsPicked()
        {
            await Launch(await NewQueue());
            Screen.WaitFor("tabs:");

            foreach (var (tab, title) in new[] { ("Sync", "Phone sync"), ("Statistics", "Statistics") })
            {
                Do($"tab {tab}", "picked");
                var page = Assert.IsAssignableFrom<BrowserViewerPage>(Screen.CurrentPage);
                // Navigated ends the busy state once the web view has loaded the page.
                PhoneFixture.WaitUntil(() => !page.IsBusy);
                var webView = page.Content.Descendants().OfType<AdvancedWebView>().Single();
                var control = ((WebViewRenderer)Platform.GetRenderer(webView)).Control;
                Assert.Equal(webView.Url, control.Url);
                Assert.Equal(title, control.Title);
                Assert.True(control.Settings.JavaScriptEnabled);
                Assert.False(control.Settings.AllowUniversalAccessFromFileURLs);
            }
        }

        [Fact]
        public async Task BatteryPopup_SavesTheAgreement_AndOpensHelpAndTheBatterySettings()
        {
            await Launch(await NewQueue(), agreed: false);
            Screen.WaitFor("--- popup (BatteryManagementPopupPage) ---");

            Do("tap Open battery management settings", "tapped");

            Assert.DoesNotContain("--- popup", Screen.WaitFor("*Help*"));
            Assert.True((await EngineContext.Current.Resolve<ISettingsService>().GetSettings<UsageAgreement>()).Agree);
            // The battery optimization settings are the last activity the popup started.
            Assert.Equal(Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings, Phone.StartedActivities.Last().Action);
        }

        [Fact]
        public async Task Logs_AreClearedAndSent_AndNotSentWithoutASlot()
        {
            var queueId = await NewQueue();
            await Launch(queueId);
            Screen.WaitFor("tabs:");
            Do("tab Settings", "picked");
            Do("tap LOGS", "tapped");
            Screen.WaitFor("=== Logs (LogsPage) ===");
            var logger = EngineContext.Current.Resolve<ILogger>();

            Do("tap CLEAR", "tapped");
            Assert.Empty(logger.ReadAll());
            logger.Info(1, "to the server");
            Do("tap SEND", "tapped");
            Screen.WaitFor("Diagnostic log sent successfully!");
            Do("reply OK", "pressed");
            Assert.Contains("to the server", ServerFixture.Queue(queueId)["Logs"].ToString());

            // Unpairs slot 1, so the next send has no slot to go to.
            await ServerFixture.SetSlot1Queue(null);
            Do("tap SEND", "tapped");
            Screen.WaitFor("No active slot!");
            Do("reply OK", "pressed");
        }

        [Fact]
        public async Task NewVersion_OnTheServer_PromptsForTheDownload()
        {
            // A version above the app's own brings up the new-version alert at launch.
            await ServerFixture.SetVersion("99.0", "http://www.galravex.example/download");
            try
            {
                await Launch(await NewQueue());
                Screen.WaitFor("--- alert: New version ---");

                Assert.Equal("http://www.galravex.example/download", BrowserAddress("reply Download"));
            }
            finally
            {
                // Restored in finally, so later launches against the shared server don't meet the
                // alert, even when this test fails.
                await ServerFixture.SetVersion("1.0", "http://www.galravex.example/download");
            }
        }

        [Fact]
        public async Task AdvancedEntry_PaddingAndBorder_ReachTheEditText()
        {
            await Launch(null);
            OpenWelcome3();

            var entry = Screen.CurrentPage.Descendants().OfType<AdvancedEntry>().Single();
            var control = ((EntryRenderer)Platform.GetRenderer(entry)).Control;

            // Padding 5 and border width 1, in pixels at the phone's density 2.
            Assert.Equal(new[] { 10, 10, 10, 10 }, new[] { control.PaddingLeft, control.PaddingTop, control.PaddingRight, control.PaddingBottom });
            var border = Assert.IsType<ShapeDrawable>(control.Background);
            Assert.Equal(Paint.Style.Stroke, border.Paint.GetStyle());
            // The 1-unit border at density 2 is 2 pixels.
            Assert.Equal(2, border.Paint.StrokeWidth);
            Assert.Equal("#FFE0E0E0", border.Paint.Color.ToString());
        }

        [Fact]
        public async Task WebView_FileChooser_HandsThePickedFilesBackToThePage()
        {
            await Launch(await NewQueue());
            Screen.WaitFor("tabs:");
            Do("tab Sync", "picked");
            PhoneFixture.WaitUntil(() => !Screen.CurrentPage.IsBusy);

            Do("upload", "the phone's file chooser is open");
            // Upload opens a chooser intent rather than a picker of its own.
            var chooser = Phone.StartedActivities.Last();
            Assert.Equal(Intent.ActionChooser, chooser.Action);
            Do("pick content://files/a.txt content://files/b.png", "picked 2");

            Assert.Contains("files chosen: content://files/a.txt, content://files/b.png", Screen.WaitFor("files chosen:"));

            // A chooser that answers Ok without an intent hands the page no file.
            Do("upload", "the phone's file chooser is open");
            // Answers the open chooser as Ok but with no intent.
            Phone.CompleteActivityForResult(Android.App.Result.Ok, null);
            var webView = Screen.CurrentPage.Descendants().OfType<AdvancedWebView>().Single();
            Assert.Empty(((WebViewRenderer)Platform.GetRenderer(webView)).Control.ChosenFiles);
        }
    }
}
