using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Releaser.Tests
{
    /// <summary>
    /// Points the user's application-data folder, which SettingsHelper derives its folders from,
    /// at a fresh temporary folder before any test runs, and removes it when the run ends.
    /// </summary>
    internal static class AppTestFolder
    {
        public static string Root { get; private set; }

        [ModuleInitializer]
        internal static void Initialize()
        {
            Root = Path.Combine(Path.GetTempPath(), "ReleaserTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(Root, true);
        }
    }
}
