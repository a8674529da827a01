using System;
using System.Threading.Tasks;

namespace TorreRio.Core.Tasks
{
    /// <summary>
    /// Run returns success as a bool; subclasses report failures through Error instead of throwing.
    /// </summary>
    public abstract class TaskBase : ITask
    {
        public abstract Task<bool> Run();

        public event EventHandler<EventArgs<string>> Log;
        public event EventHandler<EventArgs<(string msg, Exception ex)>> Error;

        #region [methodes]

        protected void OnLog(string log)
        {
            // Handlers are optional; with no subscriber nothing is raised.
            Log?.Invoke(this, new EventArgs<string>(log));
        }

        protected void OnError(string msg, Exception ex)
        {
            Error?.Invoke(this, new EventArgs<(string msg, Exception ex)>((msg, ex)));
        }

        #endregion
    }
}
