// Stands in for java.lang.Thread: the process-wide default handler of uncaught exceptions, which
// the stand-in's main thread calls when a callback throws.
namespace Java.Lang
{
    public class Thread : Object
    {
        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread t, Throwable e);
        }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        public string Name { get; }

        private Thread(string name)
        {
            Name = name;
        }

        public static Thread CurrentThread() => new Thread(System.Threading.Thread.CurrentThread.Name ?? $"Thread-{System.Threading.Thread.CurrentThread.ManagedThreadId}");
    }
}
