using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.OS;
using MITANOR.Droid;
using Xamarin.Forms;

namespace Tests
{
    /// <summary>
    /// The app's surroundings for the tests: Forms on the Android stand-in, a phone folder for the
    /// app's files, and the content server stand-in on a loopback port with its own copy of the
    /// content.
    /// </summary>
    static class Phone
    {
        public static readonly string Content;
        static readonly string serverStart;
        static readonly string url;
        static Process server;
        static Device.Screen screen;

        static Phone()
        {
            var repo = Repo();
            Content = Path.Combine(Path.GetTempPath(), "mitanor-tests-" + Guid.NewGuid().ToString("N"));
            RestoreContent();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            var cms = Path.Combine(repo, "stubs", "Cms", "bin", configuration, "net10.0", "Cms.dll");
            serverStart = $"\"{cms}\" --urls http://127.0.0.1:{port} --content \"{Path.Combine(Content, "content")}\"";
            url = $"http://127.0.0.1:{port}/";
            StartServer();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                server.Kill();
                Directory.Delete(Content, true);
            };

            Environment.SetEnvironmentVariable("MITANOR_CMS_URL", url);
            Directory.CreateDirectory(Path.Combine(Content, "phone", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Content, "phone"));
            _ = typeof(MainActivity).Assembly;
            Forms.Init(null, null);
        }

        public static void Init() { }

        public static string ContentFile(string name) => Path.Combine(Content, "content", name);

        public static string PhoneFile(string name) => Path.Combine(Content, "phone", "Documents", name);

        /// <summary>Starts the content server and waits until it answers.</summary>
        public static void StartServer()
        {
            server = Process.Start(new ProcessStartInfo("dotnet", serverStart) { RedirectStandardOutput = true });
            server.OutputDataReceived += (sender, e) => { };
            server.BeginOutputReadLine();
            using (var client = new HttpClient())
                for (int i = 0; i < 100 && !Answers(client, url); i++)
                    Thread.Sleep(200);
        }

        public static void StopServer()
        {
            server.Kill();
            server.WaitForExit();
        }

        /// <summary>Puts the server's content back as the repository has it.</summary>
        public static void RestoreContent() => CopyFolder(Path.Combine(Repo(), "stubs", "Cms", "content"), Path.Combine(Content, "content"));

        /// <summary>Starts the app in a new process as the stand-in phone does and lets it settle.</summary>
        public static MainActivity Start()
        {
            PrepareLooper();
            MainActivity.App = null;
            screen = new Device.Screen();
            MainActivity activity = null;
            OnMainThread(() =>
            {
                activity = (MainActivity)Android.App.Activity.Launch(typeof(MainActivity));
                // Failures reach the test rather than the app's crash handler, which ends the process.
                Java.Lang.Thread.DefaultUncaughtExceptionHandler = null;
            });
            return activity;
        }

        /// <summary>A main thread's looper that the test runner's own awaits stay out of.</summary>
        public static void PrepareLooper()
        {
            var runner = SynchronizationContext.Current;
            Looper.PrepareMainLooper();
            SynchronizationContext.SetSynchronizationContext(runner);
        }

        /// <summary>Runs the action on the phone's main thread and lets the app settle.</summary>
        public static void OnMainThread(Action action)
        {
            Looper.MainLooper.Post(_ => action(), null);
            Looper.MainLooper.RunUntilIdle(TimeSpan.FromMinutes(2));
        }

        /// <summary>The stand-in phone's commands (see README) on the started app; gives what they print.</summary>
        public static string[] Run(params string[] commands) => Printed(() =>
        {
            foreach (var command in commands)
                OnMainThread(() => screen.Run(command));
        });

        public static string[] Printed(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        static bool Answers(HttpClient client, string url)
        {
            try { return client.GetAsync(url + "api/Uploads/1.jpeg").Result.IsSuccessStatusCode; }
            catch (AggregateException) { return false; }
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (var folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        static string Repo([CallerFilePath] string path = "") => Path.GetDirectoryName(Path.GetDirectoryName(path));
    }
}
