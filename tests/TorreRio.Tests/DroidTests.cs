using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.StandIn;
using Android.Telephony;
using AndroidX.Work;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Platforms;
using TorreRio.Droid.BackgroundServices;
using TorreRio.Droid.Services.Platforms;
using Xunit;

namespace TorreRio.Tests
{
    /// <summary>
    /// The Android side on the stand-in phone. Each test puts back the slots and phone state it
    /// changes, since the engine and the phone serve the whole process.
    /// </summary>
    public class DroidTests
    {
        /// <summary>
        /// Has one value so the stored file can be searched for it. Init has nothing to set up.
        /// </summary>
        public class TestSettings : ISettings
        {
            public string Value { get; set; }

            public void Init()
            {
            }
        }

        public DroidTests()
        {
            PhoneFixture.Ensure();
        }

        [Fact]
        public async Task Settings_AreSavedInThePhonesDataAndReadBack()
        {
            var settingsService = new DroidSettingsService();

            await settingsService.SaveSettings(new TestSettings { Value = "kept" });

            Assert.Equal("kept", (await settingsService.GetSettings<TestSettings>()).Value);
            // The settings file sits under shared_prefs in the phone's data folder, under this
            // fixed name.
            Assert.Contains("kept", File.ReadAllText(Path.Combine(Phone.DataFolder, "shared_prefs", "droid.app.settings.json")));
            await settingsService.ClearSettings<TestSettings>();
            // After clearing, a new empty instance comes back, not null.
            Assert.Null((await settingsService.GetSettings<TestSettings>()).Value);
        }

        [Fact]
        public void Permissions_AreGrantedOnceRequested()
        {
            Phone.LaunchApp();
            var permissionService = new DroidPermissionService();

            Assert.False(permissionService.HasPermission(PlatformPermission.WriteVoicemail));
            // True means a permission was still missing and was asked for.
            Assert.True(permissionService.RequestPermissions(new[] { PlatformPermission.WriteVoicemail }));
            Assert.True(permissionService.HasPermission(PlatformPermission.WriteVoicemail));
            // Nothing is left to ask.
            Assert.False(permissionService.RequestPermissions(new[] { PlatformPermission.WriteVoicemail }));
        }

        [Fact]
        public async Task Start_RunsTheLoopsOfASetSlot_AndStopEndsThem()
        {
            var deviceService = EngineContext.Current.Resolve<IDeviceService>();
            // Taken before the slot is set, so only loop runs from this test count.
            var since = DateTime.Now;
            await SetSlot(1, "queue-1", true);
            try
            {
                Assert.True(await deviceService.StartSendSMSBackgroundTask("test"));
                // The service starts asynchronously, so the checks wait until all four loops of
                // the slot have run.
                PhoneFixture.WaitUntil(() => LoopsRanSince(1, since));
                Assert.True(await deviceService.IsSendSMSBackgroundTaskRunning());
                Assert.Contains("EndlessService::lock", Phone.WakeLocks);
                Assert.Equal(1, Phone.ListenerCount(1));

                Assert.True(await deviceService.StopSendSMSBackgroundTask("test"));
                PhoneFixture.WaitUntil(() => !Phone.IsServiceRunning(typeof(EndlessService)));
                Assert.Empty(Phone.WakeLocks);
                Assert.Equal(0, Phone.ListenerCount(1));
            }
            finally
            {
                await PhoneFixture.StopService();
                await SetSlot(1, "", false);
            }
        }

        [Fact]
        public async Task Start_GoesOnToTheNextSlotAfterOneWithoutSim()
        {
            // The shared engine resolved the one-SIM service once; a two-slot phone with an empty
            // first slot needs an engine of its own, which stands in for the shared one meanwhile.
            var current = typeof(EngineContext).GetField("_current", BindingFlags.NonPublic | BindingFlags.Static);
            var shared = current.GetValue(null);
            Phone.SetSims(false, true);
            // With the field null, the next EngineContext.Current builds an engine for the
            // two-slot phone now set up.
            current.SetValue(null, null);
            try
            {
                var deviceService = EngineContext.Current.Resolve<IDeviceService>();
                Assert.IsType<DroidDeviceMultiSimService>(deviceService);
                var since = DateTime.Now;
                // Slot 1 should run but has no SIM or queue, so only slot 2's loops are waited
                // for.
                await SetSlot(1, "", true);
                await SetSlot(2, "queue-2", true);

                await deviceService.StartSendSMSBackgroundTask("test");

                PhoneFixture.WaitUntil(() => LoopsRanSince(2, since));
                Assert.Equal(1, Phone.ListenerCount(2));
                await PhoneFixture.StopService();
            }
            finally
            {
                await SetSlot(1, "", false);
                await SetSlot(2, "", false);
                // The shared engine is put back before saving, so its own settings overwrite what
                // the temporary engine stored.
                current.SetValue(null, shared);
                Phone.SetSims(true);
                await EngineContext.Current.Resolve<ISettingsService>().SaveSettings(EngineContext.Current.ApplicationSettings);
            }
        }

        [Fact]
        public async Task Boot_StartsTheServiceAndSchedulesTheChecker()
        {
            ((JobScheduler)Application.Context.GetSystemService(Context.JobSchedulerService)).CancelAll();
            WorkManager.GetInstance(Application.Context).CancelAllWork();
            await SetSlot(1, "queue-1", true);
            try
            {
                Phone.SendBroadcast(new Intent(Intent.ActionBootCompleted));

                PhoneFixture.WaitUntil(() => Phone.IsServiceRunning(typeof(EndlessService)) && Phone.ScheduledJobs.Contains(typeof(CheckerJobService)));
                Assert.Contains(typeof(CheckerWorker), Phone.PeriodicWork);
            }
            finally
            {
                await PhoneFixture.StopService();
                await SetSlot(1, "", false);
            }
        }

        [Fact]
        public async Task CheckerJobAndWorker_RestartAServiceThatShouldRun()
        {
            await SetSlot(1, "queue-1", true);
            try
            {
                EngineContext.Current.Resolve<IDeviceService>().ScheduleTaskChecker();
                // Scheduling alone starts nothing. Only a run of the job does.
                Assert.False(Phone.IsServiceRunning(typeof(EndlessService)));

                Phone.RunScheduledJobs();

                PhoneFixture.WaitUntil(() => Phone.IsServiceRunning(typeof(EndlessService)));
                // The job scheduled the next check and finished its own run.
                Assert.Contains(typeof(CheckerJobService), Phone.ScheduledJobs);
                // A job still listed as running would hold the scheduler for the next test.
                PhoneFixture.WaitUntil(() => Phone.RunningJobs.Count == 0);

                // The service is stopped again so the periodic worker is seen restarting it on its
                // own.
                await PhoneFixture.StopService();
                Phone.RunPeriodicWork();
                PhoneFixture.WaitUntil(() => Phone.IsServiceRunning(typeof(EndlessService)));
            }
            finally
            {
                await PhoneFixture.StopService();
                await SetSlot(1, "", false);
            }
        }

        [Fact]
        public void CallStates_ReachCallStateManagerThroughTheSingleSimReceiver()
        {
            var gatewaySettings = EngineContext.Current.ApplicationSettings.GetGatewaySettings(1);
            // ReadCalls is set on the shared settings object, so finally sets it back.
            gatewaySettings.ReadCalls = true;
            try
            {
                Phone.SetCallState(1, CallState.Ringing, "5550100");
                // The listener runs on the main looper, so the test waits for it before reading.
                Phone.WaitForIdle();
                var call = CallStateManager.Current.GetCallStateItem("5550100");
                Assert.Equal(CallStatus.Incoming, call.ActualCallStatus);

                Phone.SetCallState(1, CallState.Offhook, "5550100");
                // No wait between these two states. The history must still keep all three, in
                // order.
                Phone.SetCallState(1, CallState.Idle, "5550100");
                Phone.WaitForIdle();

                Assert.Equal(new[] { CallStatus.Incoming, CallStatus.Started, CallStatus.Ended }, call.History);
                // Once the call is idle, its item is removed.
                Assert.Null(CallStateManager.Current.GetCallStateItem("5550100"));
            }
            finally
            {
                gatewaySettings.ReadCalls = false;
            }
        }

        [Fact]
        public async Task SignalLevel_ReachesGetSignalStrength_OnAOneSimPhone()
        {
            var deviceService = EngineContext.Current.Resolve<IDroidDeviceService>();
            var telephonyManager = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            var listener = deviceService.GetPhoneStateListener(1, out var flags);
            telephonyManager.Listen(listener, flags);
            try
            {
                Phone.WaitForIdle();
                // Level 3, set by default and restored in finally, reads as Good, while level 1
                // reads as Weak.
                Assert.Equal(SignalLevelType.Good, await deviceService.GetSignalStrength(1));

                Phone.SetSignalLevel(1, 1);
                Phone.WaitForIdle();

                Assert.Equal(SignalLevelType.Weak, await deviceService.GetSignalStrength(1));
            }
            finally
            {
                // Listening with None removes the listener from the shared telephony manager.
                telephonyManager.Listen(listener, PhoneStateListenerFlags.None);
                Phone.SetSignalLevel(1, 3);
            }
        }

        [Fact]
        public async Task SignalLevel_ReachesGetSignalStrength_OfItsOwnSlotOnATwoSimPhone()
        {
            Phone.SetSims(true, true);
            // Built directly, since the shared engine resolved the one-SIM service.
            var deviceService = new DroidDeviceMultiSimService();
            var telephonyManager = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            var listener = deviceService.GetPhoneStateListener(2, out var flags);
            telephonyManager.Listen(listener, flags);
            try
            {
                Phone.SetSignalLevel(2, 1);
                // Slot 1 is set last, so a listener reading the wrong slot would give level 4
                // instead of Weak.
                Phone.SetSignalLevel(1, 4);
                Phone.WaitForIdle();

                Assert.Equal(SignalLevelType.Weak, await deviceService.GetSignalStrength(2));
            }
            finally
            {
                telephonyManager.Listen(listener, PhoneStateListenerFlags.None);
                Phone.SetSims(true);
                Phone.SetSignalLevel(1, 3);
                Phone.SetSignalLevel(2, 3);
            }
        }

        /// <summary>
        /// Changes the engine's shared settings and saves them, so the services reading stored
        /// settings see the slot too.
        /// </summary>
        private static async Task SetSlot(int slot, string queueId, bool shouldServiceRun)
        {
            var settings = EngineContext.Current.ApplicationSettings;
            settings.SetQueueId(queueId, slot);
            settings.SetShouldServiceRun(shouldServiceRun, slot);
            await EngineContext.Current.Resolve<ISettingsService>().SaveSettings(settings);
        }

        /// <summary>
        /// Strictly later than since, for each of the four loop diagnostics of the slot.
        /// </summary>
        private static bool LoopsRanSince(int slot, DateTime since)
        {
            var engine = EngineContext.Current;
            return engine.ApplicationDiagnosticsSendSMS.GetValue(slot).LastSendLoop > since
                && engine.ApplicationDiagnosticsReadSMS.GetValue(slot).LastReadLoop > since
                && engine.ApplicationDiagnosticsRunRequestQueue.GetValue(slot).LastRunRequestQueueLoop > since
                && engine.ApplicationDiagnosticsLog.GetValue(slot).LastLogLoop > since;
        }
    }
}
