using System;

namespace TorreRio.Core
{
    /// <summary>
    /// Carries a single typed payload set once at construction.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public T Args { get; private set; }

        #region [constructor]

        public EventArgs(T args)
        {
            Args = args;
        }

        #endregion
    }
}
