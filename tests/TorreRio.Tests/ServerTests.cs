using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;
using Android.Telephony;
using Newtonsoft.Json.Linq;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Core.Services;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Tasks;
using TorreRio.Droid;
using TorreRio.Droid.Services.Platforms;
using Xunit;

namespace TorreRio.Tests
{
    /// <summary>
    /// The server-facing jobs: the tasks the background loops run, the logger's uploads, the call
    /// reports and the crash report, from the stand-in phone to the server stand-in.
    /// </summary>
    public class ServerTests : IDisposable
    {
        private ApplicationSettings Settings => EngineContext.Current.ApplicationSettings;

        private readonly PhoneStateListener _listener;
        private TelephonyManager TelephonyManager => (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);

        public ServerTests()
        {
            PhoneFixture.Ensure();
            ServerFixture.Ensure();
            // As the service does for a started slot: SIM 1's signal reaches the app through its
            // listener, and permission requests go to the app's activity.
            Phone.LaunchApp();
            _listener = EngineContext.Current.Resolve<IDroidDeviceService>().GetPhoneStateListener(1, out var flags);
            TelephonyManager.Listen(_listener, flags);
            // Lets the listener take in SIM 1's current signal before a test runs.
            Phone.WaitForIdle();
        }

        public void Dispose()
        {
            // Unregisters this test's listener, so listeners from earlier tests don't keep
            // answering.
            TelephonyManager.Listen(_listener, PhoneStateListenerFlags.None);
            // Restores the network and signal that other tests take for granted.
            Phone.NetworkOn = true;
            Phone.SetSignalLevel(1, 3);
            Settings.SetGatewaySettings(new GatewaySettings(), 1);
            // Clears SIM 1's stored settings and hash, so no test starts with settings fetched by
            // another.
            Settings.SetGatewaySettingsHash("", 1);
            // Leaves slot 1 unpaired.
            ServerFixture.SetSlot1Queue("").Wait();
        }

        private static JArray Received(string queueId, string what) => (JArray)ServerFixture.Queue(queueId)[what];

        [Fact]
        public async Task SendSMSTask_SendsAQueuedMessageWithTheQueuesSettingsAndReportsItsStatus()
        {
            // A distinct delay, so the test can see that the queue's settings reached the phone.
            var queueId = await ServerFixture.PairSlot1(new { DelayBetweenMessages = 7 });
            var id = await ServerFixture.AddMessage(queueId, "+420111222333", "Hello");

            Assert.True(await new SendSMSTask(1).Run());

            Assert.Contains(Phone.SentBox, s => s.Number == "+420111222333" && s.Text == "Hello" && s.SubscriptionId == Phone.SubscriptionId(1));
            // The hash differed from the phone's, so the queue's settings were fetched.
            Assert.Equal(7, Settings.GetGatewaySettings(1).DelayBetweenMessages);
            Assert.Equal((string)ServerFixture.Queue(queueId)["SettingsHash"], Settings.GetGatewaySettingsHash(1));
            // The Sent and Delivered reports arrive on their own, so the test waits for both.
            PhoneFixture.WaitUntil(() => Received(queueId, "Statuses").Count(s => (Guid)s["Id"] == id) == 2);
            var statuses = Received(queueId, "Statuses").Select(s => (UpdateMessageRequestData.UpdateMessageStatus)(int)s["Status"]);
            // Sorted because the two reports may arrive in either order.
            Assert.Equal(new[] { UpdateMessageRequestData.UpdateMessageStatus.Sent, UpdateMessageRequestData.UpdateMessageStatus.Delivered }, statuses.OrderBy(s => s));
        }

        [Fact]
        public async Task SendSMSTask_TakesNoMessageWithoutQueueIdSignalOrInternet()
        {
            // Dispose left slot 1 without a queue id, so the run takes nothing.
            Assert.False(await new SendSMSTask(1).Run());

            var queueId = await ServerFixture.PairSlot1();
            await ServerFixture.AddMessage(queueId, "+420444555666", "Wait");
            Phone.SetSignalLevel(1, 0);
            // Lets the listener register the lost signal before the task checks it.
            Phone.WaitForIdle();
            Assert.False(await new SendSMSTask(1).Run());
            Phone.SetSignalLevel(1, 1);
            Phone.WaitForIdle();
            Phone.NetworkOn = false;
            Assert.False(await new SendSMSTask(1).Run());
            // None of the refused runs took the message out of the outbox.
            Assert.Single(Received(queueId, "Outbox"));

            Phone.NetworkOn = true;
            Assert.True(await new SendSMSTask(1).Run());
            // The outbox is empty now: the answer carries no message.
            Assert.False(await new SendSMSTask(1).Run());
            Assert.Empty(Received(queueId, "Outbox"));
        }

        [Fact]
        public async Task ReadSMSTask_UploadsTheSmsReceivedSinceTheLastRead()
        {
            var queueId = await ServerFixture.PairSlot1();
            // The first read sets the point from which later reads start.
            Assert.True(await new ReadSMSTask(1).Run());
            // Makes the SMS received next fall after that point.
            await Task.Delay(20);
            Phone.ReceiveSms(1, "+420777888999", "Ping");

            Assert.True(await new ReadSMSTask(1).Run());

            var incoming = Assert.Single(Received(queueId, "Incoming"));
            Assert.Equal("Ping", (string)incoming["Text"]);
            Assert.Equal("+420777888999", (string)incoming["Number"]);

            // Reading turned off is a success that sends nothing.
            Settings.GetGatewaySettings(1).ReadSMS = false;
            Phone.ReceiveSms(1, "+420777888999", "Pong");
            Assert.True(await new ReadSMSTask(1).Run());
            Assert.Single(Received(queueId, "Incoming"));
        }

        [Fact]
        public async Task StatusReportThatFailed_IsSentByTheRequestQueueWhenOnline()
        {
            var queueId = ServerFixture.NewQueueId();
            await ServerFixture.SetSlot1Queue(queueId);
            var report = new UpdateMessageRequestData { Id = Guid.NewGuid(), TimeStamp = DateTime.Now, TotalParts = 1 };

            // The queue is unknown to the server yet, so the report stays queued.
            Assert.False(await EngineContext.Current.Resolve<IGalraVexClient>().UpdateMessage(1, report));
            await ServerFixture.CreateQueue(queueId);
            // Now the server knows the queue, but offline the queued report still can't go out.
            Phone.NetworkOn = false;
            Assert.False(await new RunRequestQueueTask(1).Run());
            Assert.Empty(Received(queueId, "Statuses"));

            Phone.NetworkOn = true;
            Assert.True(await new RunRequestQueueTask(1).Run());

            PhoneFixture.WaitUntil(() => Received(queueId, "Statuses").Any(s => (Guid)s["Id"] == report.Id));
        }

        [Fact]
        public async Task Logger_UploadsABatchByCountLevelOrForce()
        {
            var queueId = await ServerFixture.PairSlot1();
            var logger = EngineContext.Current.Resolve<ILogger>();
            // Forces out anything logged before this test, so the first check starts from an empty
            // buffer.
            await logger.ProcessBuffer(1, true);
            // Far from the count, so nothing else that the app logs meanwhile makes the batch.
            Settings.GetGatewaySettings(1).LogLoopCount = 1000;
            string Logs() => ServerFixture.Queue(queueId)["Logs"].ToString();

            logger.Debug(1, "below the minimum level");
            logger.Info(1, "first");
            // Gives a batch time to go out if one wrongly started; with the count at 1000 none
            // should.
            await Task.Delay(300);
            Assert.DoesNotContain("first", Logs());

            // With "first" already buffered, "second" brings the buffer to the count of 2 and
            // sends the batch.
            Settings.GetGatewaySettings(1).LogLoopCount = 2;
            logger.Info(1, "second");
            PhoneFixture.WaitUntil(() => Logs().Contains("first") && Logs().Contains("second"));
            Settings.GetGatewaySettings(1).LogLoopCount = 1000;
            // The count is back at 1000, so only the error level can send this batch.
            logger.Error(1, "failure", new Exception("inner"));
            PhoneFixture.WaitUntil(() => Logs().Contains("failure"));
            logger.Info(1, "forced");
            // A forced send; the batch it sends also carries a MemoryInfo entry.
            Assert.True(await new SendLogTask(1).Run());
            PhoneFixture.WaitUntil(() => Logs().Contains("forced") && Logs().Contains("MemoryInfo"));
            Assert.DoesNotContain("below the minimum level", Logs());
        }

        [Fact]
        public async Task Logger_KeepsABatchThatFailedToUpload()
        {
            var queueId = ServerFixture.NewQueueId();
            // The server does not know the queue yet, so the next upload fails.
            await ServerFixture.SetSlot1Queue(queueId);
            var logger = EngineContext.Current.Resolve<ILogger>();

            logger.Info(1, "kept for later");
            await Task.Delay(300);
            // Not awaited yet, so the following entry is written while the upload is still
            // running.
            var upload = logger.ProcessBuffer(1, true);
            // Written while the failing upload is on its way, into a buffer of its own.
            logger.Info(1, "written meanwhile");
            await upload;
            // Once the queue exists, a forced send delivers the kept batch together with the newer
            // entries.
            await ServerFixture.CreateQueue(queueId);
            await logger.ProcessBuffer(1, true);

            var logs = ServerFixture.Queue(queueId)["Logs"].ToString();
            // The kept batch goes up only once, even though it was buffered again after the
            // failure.
            Assert.Single(Regex.Matches(logs, "kept for later"));
            Assert.Contains("written meanwhile", logs);
            Assert.Contains("Send logs failed!", logs);
        }

        [Fact]
        public async Task CallStateManager_ReportsAFinishedCallForItsSlotOrTheFirstSetOne()
        {
            var queueId = await ServerFixture.PairSlot1();

            CallStateManager.Current.NewCall(1, "+420123123123", CallStatus.Incoming);
            CallStateManager.Current.UpdateCall("+420123123123", CallStatus.Started);
            CallStateManager.Current.UpdateCall("+420123123123", CallStatus.Ended);
            // Slot 0 is not paired, so this call is reported to slot 1, the first slot that is
            // set.
            CallStateManager.Current.NewCall(0, "+420456456456", CallStatus.New);
            CallStateManager.Current.UpdateCall("+420456456456", CallStatus.Missed);

            // Both calls have finished, so none is left tracked.
            Assert.False(CallStateManager.Current.AnyCall());
            PhoneFixture.WaitUntil(() => Received(queueId, "Calls").Count == 2);
            var calls = Received(queueId, "Calls");
            Assert.Equal((int)CallStatus.Ended, (int)calls.Single(c => (string)c["Number"] == "+420123123123")["Status"]);
            Assert.Equal((int)CallStatus.Missed, (int)calls.Single(c => (string)c["Number"] == "+420456456456")["Status"]);
        }

        [Fact]
        public async Task ExistSettings_KnowsOnlyTheQueuesOfTheServer()
        {
            var client = EngineContext.Current.Resolve<IGalraVexClient>();
            var queueId = ServerFixture.NewQueueId();
            await ServerFixture.CreateQueue(queueId);

            Assert.True(await client.ExistSettings(1, queueId));
            Assert.False(await client.ExistSettings(1, ServerFixture.NewQueueId()));
        }

        [Fact]
        public async Task SendCrashReport_SendsTheKeptCrashOnce()
        {
            var queueId = await ServerFixture.PairSlot1();

            MainApplication.LogUnhandledException(new InvalidOperationException("crash for the report"));
            await MainApplication.SendCrashReport();
            // The second send finds no kept crash and sends nothing. Only one crash entry may
            // reach the server.
            await MainApplication.SendCrashReport();

            Assert.Single(Received(queueId, "Logs"), l => l.ToString().Contains("CrashReport :: ") && l.ToString().Contains("crash for the report"));
        }
    }
}
