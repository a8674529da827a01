using System;
using System.IO;
using Android.StandIn;

namespace TorreRio.Example
{
    /// <summary>
    /// Does only the host's part: boots the stand-in phone (its boot broadcast reaches the app's
    /// receivers) and launches the app as the launcher does; the screen then prints the pages and
    /// reads touches and phone events from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The phone's data (the app's settings, files and log) is kept here between runs.
            string dataFolder = Path.GetFullPath(Environment.GetEnvironmentVariable("TORRERIO_PHONE_DATA") ?? "phone-data");
            int simCount = int.TryParse(Environment.GetEnvironmentVariable("TORRERIO_SIMS"), out int sims) ? sims : 1;
            Console.WriteLine($"Phone data folder: {dataFolder} ({simCount} SIM slot(s))");

            Phone.Boot(dataFolder, simCount);
            Phone.LaunchApp();
            Screen.RunCommands(Console.In);
        }
    }
}
