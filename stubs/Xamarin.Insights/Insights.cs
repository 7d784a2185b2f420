// Stand-in for the Xamarin Insights crash-report service: reports go to the console, no server.
using System;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity { Warning, Error, Critical }

        public static void Initialize(string apiKey, object context, bool startCrashReporting)
        {
        }

        public static void Report(Exception exception, Severity severity = Severity.Error)
        {
            Console.WriteLine($"insights {severity}: {exception.GetType().Name}: {exception.Message}");
        }
    }
}
