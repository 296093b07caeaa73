/*
 * Drives VersionHelper's build version checks against real assemblies from the test output folder,
 * each test inside its own temporary root that the constructor creates and Dispose deletes.
 * CheckVersionIncrement is tested with the previous version taken either from a second assembly or
 * from a BuildInfo.json file, and passes only on a strictly higher current version.
 * CheckDllVersions is tested end to end: it scans a binaries folder with a subfolder, compares
 * each assembly with the versions VersionChecker stored, logs each difference as a warning and
 * stores the accepted versions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using AssemblyVersionChecker;
using AssemblyVersionChecker.Model;
using EAS.DevExpressGenericDialogs.Helper;
using Releaser.Helper;
using Releaser.Model.Settings;
using SerializeHelper;
using Xunit;
using BuildInfo = EasDataTransfer.DTO.Releaser.BuildInfo;

namespace Releaser.Tests
{
    /// <summary>
    /// The version checks of a build, on real assemblies of the test's own output folder:
    /// xunit.core and xunit.assert 2.9.3, xunit.abstractions 2.0.0.0, SerializeHelper 1.0.0.0.
    /// Paths go through ReplaceWildcards, which reads SettingsHelper, hence the collection.
    /// </summary>
    [Collection("SettingsHelper")]
    public class VersionHelperTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// xunit builds a new instance of the class for each test case, so every case starts from
        /// default settings and an empty log.
        /// </summary>
        private readonly Settings _settings = new Settings();
        /// <summary>
        /// The dll check writes its change report here, and the test reads the warnings back from
        /// LogEntries.
        /// </summary>
        private readonly LogHelper _log = new LogHelper();

        public VersionHelperTests() => Directory.CreateDirectory(_root);

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Referenced assemblies are copied beside the test dll at build time, so
        /// AppContext.BaseDirectory holds xunit.core and the others.
        /// </summary>
        private static string Assembly(string name) => Path.Combine(AppContext.BaseDirectory, name + ".dll");

        private string NewDir(string name) => Directory.CreateDirectory(Path.Combine(_root, name)).FullName;

        [Theory]
        [InlineData("xunit.core", "xunit.abstractions", true)] // 2.9.3 after 2.0.0.0
        [InlineData("xunit.core", "xunit.assert", false)] // equal
        public void CheckVersionIncrement_PreviousFromFile(string current, string previous, bool passes)
        {
            _settings.VersionCompareSettings.CurrentFileCheckIncrementPath = Assembly(current);
            _settings.VersionCompareSettings.PreviousFileToCheckIncrementPath = Assembly(previous);

            Assert.Equal(passes, VersionHelper.CheckVersionIncrement(_settings, _log, out var result));
            Assert.Equal(passes, result.Successful);
        }

        [Theory]
        [InlineData("2.9.2.0", true)]
        [InlineData(null, false)] // no BuildInfo file: nothing to compare with
        public void CheckVersionIncrement_PreviousFromBuildInfo(string previousVersion, bool passes)
        {
            var dir = NewDir("previous");
            // With null no file is written, so the configured BuildInfo path points at nothing and
            // the check fails.
            if (previousVersion != null)
                Assert.True(new Serializer().SaveObjectToJson(new BuildInfo { Version = previousVersion }, dir, "BuildInfo.json").Successful);
            _settings.VersionCompareSettings.CurrentFileCheckIncrementPath = Assembly("xunit.core");
            _settings.VersionCompareSettings.PrevVersionBuildinfoFilePath = Path.Combine(dir, "BuildInfo.json");

            Assert.Equal(passes, VersionHelper.CheckVersionIncrement(_settings, _log, out var result));
            Assert.Equal(passes, result.Successful);
        }

        [Fact]
        public void CheckDllVersions_ComparesWithTheStoredVersionsAndStoresTheAcceptedOnes()
        {
            var binaries = NewDir("bin");
            var compare = NewDir("compare");
            // sub lies inside bin, so finding its two dlls in the result proves the scan descends
            // into subfolders.
            var sub = NewDir(Path.Combine("bin", "sub"));
            foreach (var name in new[] { "xunit.core", "xunit.assert" })
                File.Copy(Assembly(name), Path.Combine(binaries, name + ".dll"));
            foreach (var name in new[] { "xunit.abstractions", "SerializeHelper" })
                File.Copy(Assembly(name), Path.Combine(sub, name + ".dll"));
            // A non-binary file that must not appear in the returned file list.
            File.WriteAllText(Path.Combine(binaries, "readme.txt"), "not a binary");
            // The versions of the last accepted build, in the file the check keeps them in.
            new VersionChecker(compare, "AssemblyVersions.xml").SaveAssemblyVersions(new List<AssemblyVersionInfo>
            {
                new() { AssemblyName = "xunit.core", PreviousVersion = new Version(2, 9, 2, 0) },
                new() { AssemblyName = "xunit.assert", PreviousVersion = new Version(3, 0, 0, 0) },
                new() { AssemblyName = "xunit.abstractions", PreviousVersion = new Version(2, 0, 0, 0) },
                new() { AssemblyName = "Gone", PreviousVersion = new Version(1, 0, 0, 0) },
            });
            _settings.BinariesPath = binaries;
            _settings.VersionCompareSettings.AllFileVersionCompareDestinationPath = compare;
            // Skips the confirmation dialog, which a test run cannot answer.
            _settings.VersionCompareSettings.AutoSkipConfirmDialog = true;

            // Besides the verdict the check hands back every scanned file, which the assertions
            // below inspect.
            Assert.True(VersionHelper.CheckDllVersions(_settings, _log, out var result, out var files));
            Assert.True(result.Successful);

            // Every dll and exe of the binaries, subfolders included, for the protocol.
            Assert.Equal(new[] { "SerializeHelper.dll", "xunit.abstractions.dll", "xunit.assert.dll", "xunit.core.dll" },
                files.Select(x => x.Filename).OrderBy(x => x, StringComparer.Ordinal));
            var core = files.Single(x => x.Filename == "xunit.core.dll");
            Assert.Equal(new Version(2, 9, 3, 0), core.FileVersion);
            Assert.Equal(SingleFileType.Source, core.Type);
            // FileHash is the lowercase hex MD5 of the file bytes. The copy in bin has the same
            // bytes as the output original, so hashing the original gives the expected value.
            Assert.Equal(Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Assembly("xunit.core")))).ToLowerInvariant(), core.FileHash);

            // Changed assemblies are reported; the unchanged one is not.
            var changes = _log.LogEntries.Where(x => x.Type == LogType.Warning).Select(x => x.Message).OrderBy(x => x, StringComparer.Ordinal);
            Assert.Equal(new[]
            {
                "Gone: REMOVE (1.0.0.0 -> -)",
                "SerializeHelper: ADD (- -> 1.0.0.0)",
                "xunit.assert: DOWNGRADE (3.0.0.0 -> 2.9.3.0)",
                "xunit.core: UPGRADE (2.9.2.0 -> 2.9.3.0)",
            }, changes);

            // The accepted versions are the previous ones of the next check; the removed one is gone.
            var stored = new Deserializer().OpenFromXml<AssemblyVersions>(compare, out _, null, "AssemblyVersions.xml").AssemblyInfos;
            Assert.Equal(new[] { "SerializeHelper 1.0.0.0", "xunit.abstractions 2.0.0.0", "xunit.assert 2.9.3.0", "xunit.core 2.9.3.0" },
                stored.Select(x => $"{x.AssemblyName} {x.PreviousVersion}").OrderBy(x => x, StringComparer.Ordinal));
        }
    }
}
