// Stand-in for Xamarin.Essentials: the version is the entry assembly's; opening a link prints it (a phone hands it to a browser).
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion { get; private set; }

        public static void Track() => CurrentVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"open {uri}");
            return Task.CompletedTask;
        }
    }
}
