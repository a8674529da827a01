using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Models;
using TorreRio.Droid.Services.Platforms;
using Xunit;

namespace TorreRio.Tests
{
    /// <summary>
    /// The settings rules the jobs rest on: the stored JSON of the slots, and the diagnostics parts
    /// saved through the settings that hold them.
    /// </summary>
    public class CoreTests
    {
        public CoreTests()
        {
            PhoneFixture.Ensure();
        }

        [Fact]
        public void ApplicationSettings_KeepTheirJsonNamesAndReadBack()
        {
            var settings = new ApplicationSettings();
            settings.SetQueueId("1234567890", 1);
            settings.SetShouldServiceRun(true, 1);

            var json = JsonConvert.SerializeObject(settings);

            // Assert.Equal compares the sequence in order, so this pins both the stored JSON names
            // and their order. Settings already saved must still read back under these names.
            Assert.Equal(new[] { "GatewaySettings", "GatewaySettings2", "SmsWaiting1", "SmsWaiting2", "ShouldServiceRun1", "ShouldServiceRun2", "QueueId", "QueueId2", "GatewaySettingsHash", "GatewaySettingsHash2" },
                JObject.Parse(json).Properties().Select(p => p.Name));
            var read = JsonConvert.DeserializeObject<ApplicationSettings>(json);
            Assert.Equal("1234567890", read.GetQueueId(1));
            Assert.True(read.ShouldAnyServiceRun());
            // The phone has one slot: slot 2 reads as unset and takes no value.
            read.SetQueueId("0987654321", 2);
            Assert.Equal("", read.GetQueueId(2));
            // Assert.Throws needs exactly Exception here, not a subclass. Slot numbers start at 1.
            Assert.Throws<Exception>(() => read.GetQueueId(0));
        }

        [Fact]
        public async Task DiagnosticsPart_IsSavedWithItsSettings_AndTheEngineSharesOneInstance()
        {
            var diagnostics = EngineContext.Current.ApplicationDiagnosticsSendSMS.GetValue(1);
            // A fixed time with no sub-second part, so the round trip can be compared exactly.
            var sent = new DateTime(2026, 12, 1, 10, 30, 0);
            diagnostics.LastSend = sent;

            await new DroidSettingsService().SaveSettingsPart(diagnostics);

            // Saving must not swap in a new object, because the engine and the loops keep this
            // one.
            Assert.Same(diagnostics, EngineContext.Current.ApplicationDiagnosticsSendSMS.GetValue(1));
            var stored = await new DroidSettingsService().GetSettings<ApplicationDiagnosticsSendSMS>();
            Assert.Equal(sent, stored.GetValue(1).LastSend);
            // The stored part is written on its own, with no name or value of the settings that
            // hold it.
            Assert.DoesNotContain("Settings", JsonConvert.SerializeObject(stored));
        }
    }
}
