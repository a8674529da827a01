using System;
using System.Threading.Tasks;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Tasks
{
    /// <summary>
    /// Adds a memory snapshot to the slot's log, then uploads the buffer.
    /// </summary>
    public class SendLogTask : TaskBase
    {
        #region [properties]

        public int Slot { get; private set; }

        #endregion

        #region [constructor]

        public SendLogTask(int slot)
        {
            Slot = slot;
        }

        #endregion

        #region [methodes]

        public override async Task<bool> Run()
        {
            // Resolved outside the try, so a resolution failure escapes Run instead of being
            // reported via Error.
            ILogger logger = EngineContext.Current.Resolve<ILogger>();
            try
            {
                OnLog("Run");
                var deviceService = EngineContext.Current.Resolve<IDeviceService>();
                logger.Info(Slot, "MemoryInfo: " + deviceService.MemoryInfo());
                await logger.ProcessBuffer(Slot, true);
                return true;
            }
            catch (Exception ex)
            {
                OnError("Send log error", ex);
            }
            return false;
        }

        #endregion
    }
}
