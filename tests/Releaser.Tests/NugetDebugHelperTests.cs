/*
 * Tests NuGet debugging, which puts a package's debug build into the local NuGet cache and later
 * restores the released files. Each test builds a cache in a temporary folder and points
 * NUGET_PACKAGES at it, restoring the old value in Dispose. PackageAndDebugBuild lays out two
 * cached versions and a debug folder, and Publication builds Settings naming the package. The
 * tests check the cache contents after enable and disable, and the watcher that copies a rebuilt
 * debug build. They also check the backup that outlives a run and the failure for a package
 * missing from the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Releaser.Helper;
using Releaser.Model.Settings;
using Xunit;

namespace Releaser.Tests
{
    /// <summary>
    /// NuGet debugging on a temporary NuGet cache: NUGET_PACKAGES, which NuGet.Configuration
    /// reads first, points at it. The debug build folder path goes through ReplaceWildcards
    /// (SettingsHelper), hence the collection.
    /// </summary>
    [Collection("SettingsHelper")]
    public class NugetDebugHelperTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "nugetdebug-" + Guid.NewGuid());
        /// <summary>
        /// Read before the constructor overrides the process-wide variable, so Dispose can restore
        /// it for later tests.
        /// </summary>
        private readonly string _oldNugetPackages = Environment.GetEnvironmentVariable("NUGET_PACKAGES");

        public NugetDebugHelperTests()
        {
            Directory.CreateDirectory(_root);
            Environment.SetEnvironmentVariable("NUGET_PACKAGES", Path.Combine(_root, "cache"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("NUGET_PACKAGES", _oldNugetPackages);
            Directory.Delete(_root, true);
        }

        private string Write(string relativePath, string content)
        {
            var path = Path.Combine(_root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>A cached package with an older and a newer version, and its debug build.</summary>
        private Settings PackageAndDebugBuild(string id)
        {
            // The cache folder uses the lower-cased id. 0.9.0 sorts after 1.10.0 as text, so
            // choosing 1.10.0 as the newest proves the versions are compared as numbers.
            Write($"cache/{id.ToLowerInvariant()}/0.9.0/lib/net48/{id}.dll", "old release");
            Write($"cache/{id.ToLowerInvariant()}/1.10.0/lib/net48/{id}.dll", "release");
            Write($"debug/{id}.dll", "debug");
            Write($"debug/{id}.pdb", "symbols");
            // A file in the debug folder not named after the package; the test expects it to stay
            // out of the cache.
            Write("debug/Dependency.dll", "dependency");
            return Publication(id);
        }

        private Settings Publication(string id) => new Settings
        {
            NugetPublications = new List<NugetPublicationSetting>
            {
                new NugetPublicationSetting { Name = id, EnableNugetDebugging = true, NugetDebugPath = Path.Combine(_root, "debug") }
            }
        };

        /// <summary>The file's text, or null while the watcher's copy still holds it.</summary>
        private static string ReadUnlessBusy(string path)
        {
            try
            {
                // An IOException means the watcher is still writing the file; null lets WaitFor
                // try again.
                return File.ReadAllText(path);
            }
            catch (IOException)
            {
                return null;
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Up to 100 checks with 100 ms sleeps, about ten seconds, plus a final check so a
            // condition met during the last sleep still counts.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void EnableThenDisable_PutsTheDebugBuildIntoTheNewestCachedVersionKeepsItInSyncAndRestoresTheOriginal()
        {
            var settings = PackageAndDebugBuild("My.Package");
            var lib = Path.Combine(_root, "cache/my.package/1.10.0/lib/net48");

            var enabled = NugetDebugHelper.EnableNugetDebugging(settings);

            Assert.True(enabled.Successful, enabled.ToString());
            // Enable copies the dll and pdb into the newest version's lib folder and leaves the
            // other debug file and the older version untouched.
            Assert.Equal("debug", File.ReadAllText(Path.Combine(lib, "My.Package.dll")));
            Assert.Equal("symbols", File.ReadAllText(Path.Combine(lib, "My.Package.pdb")));
            Assert.False(File.Exists(Path.Combine(lib, "Dependency.dll")));
            Assert.Equal("old release", File.ReadAllText(Path.Combine(_root, "cache/my.package/0.9.0/lib/net48/My.Package.dll")));

            // A rebuild of the debug build reaches the cache through the watcher.
            File.WriteAllText(Path.Combine(_root, "debug/My.Package.dll"), "rebuilt debug");
            // The watcher copies in the background, so the test polls rather than reading once.
            Assert.True(WaitFor(() => ReadUnlessBusy(Path.Combine(lib, "My.Package.dll")) == "rebuilt debug"));

            var disabled = NugetDebugHelper.DisableNugetDebugging(settings);

            Assert.True(disabled.Successful, disabled.ToString());
            // Disable drops the watcher reference from the publication.
            Assert.Null(settings.NugetPublications[0].ChangeWatcher);
            // Only the released dll remains: the pdb that enable added is gone and the content is
            // release again.
            Assert.Equal(new[] { Path.Combine(lib, "My.Package.dll") }, Directory.GetFiles(lib));
            Assert.Equal("release", File.ReadAllText(Path.Combine(lib, "My.Package.dll")));
            // The backup zip is deleted once its files are restored.
            Assert.False(File.Exists(settings.NugetPublications[0].BackupZipfilePath));
        }

        [Fact]
        public void AfterARestart_EnablingKeepsTheOriginalBackupAndDisablingRestoresIt()
        {
            var firstRun = PackageAndDebugBuild("Restart.Package");
            var dll = Path.Combine(_root, "cache/restart.package/1.10.0/lib/net48/Restart.Package.dll");
            Assert.True(NugetDebugHelper.EnableNugetDebugging(firstRun).Successful);
            // Disposing the watcher ends the first run, while its backup remains on disk.
            firstRun.NugetPublications[0].ChangeWatcher.Dispose();

            // A new run knows nothing of the first one's state but the backup on disk.
            var enabled = NugetDebugHelper.EnableNugetDebugging(Publication("Restart.Package"));
            // Fresh Settings carry no state from the first run; enabling again must keep the
            // existing backup of the released files, so disabling brings back release.
            var disabled = NugetDebugHelper.DisableNugetDebugging(Publication("Restart.Package"));

            Assert.True(enabled.Successful, enabled.ToString());
            Assert.True(disabled.Successful, disabled.ToString());
            Assert.Equal("release", File.ReadAllText(dll));
        }

        [Fact]
        public void Enable_FailsForAPackageNotInTheCache_AndDisableSkipsIt()
        {
            Write("debug/Missing.Package.dll", "debug");
            var settings = Publication("Missing.Package");

            var enabled = NugetDebugHelper.EnableNugetDebugging(settings);

            Assert.False(enabled.Successful);
            // The failure is reported in ShortMessage, and no watcher is started.
            Assert.Contains("was not found in the NuGet cache", enabled.ShortMessage);
            Assert.Null(settings.NugetPublications[0].ChangeWatcher);
            // Disabling a package that was never enabled still succeeds.
            Assert.True(NugetDebugHelper.DisableNugetDebugging(settings).Successful);
        }
    }
}
