// Stands in for android.util.Log: lines go to the phone's logcat file in its data folder.
using System;
using System.IO;
using Android.StandIn;

namespace Android.Util
{
    public static class Log
    {
        private static readonly object _lock = new object();

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        public static int Wtf(string tag, string msg) => Write("F", tag, msg);

        private static int Write(string priority, string tag, string msg)
        {
            string line = $"{DateTime.Now:MM-dd HH:mm:ss.fff} {priority} {tag}: {msg}";
            lock (_lock)
            {
                if (Phone.DataFolder == null)
                {
                    Console.Error.WriteLine(line);
                }
                else
                {
                    File.AppendAllText(Path.Combine(Phone.DataFolder, "logcat.txt"), line + Environment.NewLine);
                }
            }
            // Returns the character count, where Android returns bytes written.
            return line.Length;
        }
    }
}
