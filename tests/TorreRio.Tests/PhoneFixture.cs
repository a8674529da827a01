using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Platforms;
using TorreRio.Droid.BackgroundServices;
using Xunit;

namespace TorreRio.Tests
{
    /// <summary>
    /// The one stand-in phone of the test process: a one-SIM phone booted once, in a temporary data
    /// folder. A test that uses the phone or the engine ensures it first, since the engine reads the
    /// phone when it is created.
    /// </summary>
    public static class PhoneFixture
    {
        private static readonly object _lock = new object();
        private static bool _booted;

        public static void Ensure()
        {
            lock (_lock)
            {
                if (_booted)
                {
                    return;
                }
                // The app's HTTP client takes the proxy when first used, which the boot can lead to.
                ServerFixture.Ensure();
                Phone.Boot(Path.Combine(Path.GetTempPath(), "TorreRio.Tests." + Guid.NewGuid().ToString("N")));
                Phone.WaitForIdle();
                _booted = true;
            }
        }

        /// <summary>
        /// Waits for what the app does off the main thread (the service's loops, the checker's start).
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int timeoutMilliseconds = 15000)
        {
            var deadline = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (!condition() && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition(), "The condition was not met in time.");
        }

        /// <summary>
        /// Stops the background service, if it runs, and waits until its loops have ended: they
        /// look at the service's state only between rounds, LOOP_TIMESPAN apart, and each flushes
        /// its slot's log as it ends, which a later test must not meet.
        /// </summary>
        public static async Task StopService()
        {
            var engine = EngineContext.Current;
            var stopped = DateTime.MinValue;
            if (Phone.IsServiceRunning(typeof(EndlessService)))
            {
                stopped = DateTime.Now;
                await engine.Resolve<IDeviceService>().StopSendSMSBackgroundTask("test");
                WaitUntil(() => !Phone.IsServiceRunning(typeof(EndlessService)));
            }
            // Every loop stamps its diagnostics at each round.
            DateTime LastRound() => new[] { 1, 2 }.SelectMany(slot => new[]
            {
                engine.ApplicationDiagnosticsSendSMS.GetValue(slot).LastSendLoop, engine.ApplicationDiagnosticsReadSMS.GetValue(slot).LastReadLoop,
                engine.ApplicationDiagnosticsRunRequestQueue.GetValue(slot).LastRunRequestQueueLoop, engine.ApplicationDiagnosticsLog.GetValue(slot).LastLogLoop
            }).Append(stopped).Max();
            WaitUntil(() => DateTime.Now - LastRound() > EndlessService.LOOP_TIMESPAN + TimeSpan.FromMilliseconds(300));
        }
    }
}
