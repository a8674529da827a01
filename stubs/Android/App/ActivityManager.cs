// Stands in for android.app.ActivityManager: the app's running services and the memory of the
// machine the phone runs on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.App
{
    public sealed class ActivityManager : Java.Lang.Object
    {
        public IList<RunningServiceInfo> GetRunningServices(int maxNum) =>
            Phone.RunningServices().Take(maxNum).Select(s => new RunningServiceInfo { Service = new ComponentName(s, s.Class) }).ToList();

        /// <summary>
        /// From /proc/meminfo on Linux, else from what the runtime knows of the machine's memory.
        /// </summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            var gcInfo = GC.GetGCMemoryInfo();
            var meminfo = File.Exists("/proc/meminfo")
                ? File.ReadAllLines("/proc/meminfo").Select(l => l.Split(':')).ToDictionary(p => p[0], p => long.Parse(p[1].Trim().Split(' ')[0]) * 1024)
                : new Dictionary<string, long>();
            outInfo.TotalMem = meminfo.TryGetValue("MemTotal", out long total) ? total : gcInfo.TotalAvailableMemoryBytes;
            outInfo.AvailMem = meminfo.TryGetValue("MemAvailable", out long available) ? available : gcInfo.TotalAvailableMemoryBytes - gcInfo.MemoryLoadBytes;
            // The stand-in counts a twentieth of the memory as the low-memory threshold.
            outInfo.Threshold = outInfo.TotalMem / 20;
            outInfo.LowMemory = outInfo.AvailMem <= outInfo.Threshold;
        }

        public sealed class RunningServiceInfo : Java.Lang.Object
        {
            public ComponentName Service { get; internal set; }
        }

        public sealed class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; set; }
            public long TotalMem { get; set; }
            public long Threshold { get; set; }
            public bool LowMemory { get; set; }
        }
    }
}
