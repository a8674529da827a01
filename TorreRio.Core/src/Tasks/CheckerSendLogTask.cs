using System;
using System.Threading.Tasks;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services.Logging;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Tasks
{
    /// <summary>
    /// Flushes the slot's buffered log without adding anything, unlike SendLogTask, which logs
    /// memory info first.
    /// </summary>
    public class CheckerSendLogTask : TaskBase
    {
        #region [properties]

        public int Slot { get; private set; }

        #endregion

        #region [constructor]

        public CheckerSendLogTask(int slot)
        {
            Slot = slot;
        }

        #endregion

        #region [methodes]

        /// <summary>
        /// Returns false only when flushing throws; the error goes to the Error event, not out of
        /// the method.
        /// </summary>
        public override async Task<bool> Run()
        {
            try
            {
                OnLog("Run");
                await EngineContext.Current.Resolve<ILogger>().ProcessBuffer(Slot, true);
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
