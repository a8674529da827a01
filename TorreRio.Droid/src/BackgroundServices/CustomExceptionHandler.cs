/*
 * Forwards uncaught Java thread exceptions to the .NET Uncaught event, passing on only the
 * throwable's message.
 */
using TorreRio.Core;
using Java.Lang;

namespace TorreRio.Droid.BackgroundServices
{
    public class CustomExceptionHandler : Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {
        public event System.EventHandler<EventArgs<string>> Uncaught; 

        public void UncaughtException(Thread t, Throwable e)
        {
            Uncaught?.Invoke(this, new EventArgs<string>(e.Message));
        }
    }
}
