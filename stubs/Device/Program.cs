// Stand-in for the phone: it starts the app's MainActivity on the Android stand-in as Android
// would (create, start, resume), then plays the phone's screen and finger from the commands on
// standard input, one a line (see README). The app's files live in MITANOR_PHONE_DATA, by default
// a folder in the temp folder.
using System;
using System.IO;
using Android.App;
using Android.OS;

namespace Device
{
    static class Program
    {
        static int Main()
        {
            var data = Environment.GetEnvironmentVariable("MITANOR_PHONE_DATA") ?? Path.Combine(Path.GetTempPath(), "mitanor-phone");
            // The app's personal folder, which .NET finds as HOME/Documents.
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            Environment.SetEnvironmentVariable("HOME", data);

            Looper.PrepareMainLooper();
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Java.Lang.Thread.DefaultUncaughtExceptionHandler?.UncaughtException(
                Java.Lang.Thread.CurrentThread(), Java.Lang.Throwable.FromException((Exception)e.ExceptionObject));
            Activity.Launch(typeof(MITANOR.Droid.MainActivity));
            Settle();

            var screen = new Screen();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                try
                {
                    screen.Run(line);
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
                {
                    Console.WriteLine("! " + e.Message);
                }
                Settle();
                if (Activity.Current == null)
                {
                    Console.WriteLine("app closed");
                    break;
                }
            }
            return 0;
        }

        /// <summary>Lets the app finish what the last command started.</summary>
        static void Settle()
        {
            if (!Looper.MainLooper.RunUntilIdle(TimeSpan.FromMinutes(3)))
                Console.WriteLine("! the app is still busy");
        }
    }
}
