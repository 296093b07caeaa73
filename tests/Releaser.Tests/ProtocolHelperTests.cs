/*
 * Tests ProtocolHelper.GenerateProtocol, which writes a text release protocol to the configured
 * destination and a BuildInfo.json that records the version, profile, user, file versions and the
 * NuGet packages found under the solution. The constructor creates a solution with one
 * PackageReference and one packages.config entry and selects every protocol content. Tests then
 * set SettingsHelper's static selected profile, the binaries path or a broken output path before
 * calling GenerateProtocol. Failures are expected as a false return plus an unsuccessful result,
 * not an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EAS.DevExpressGenericDialogs.Helper;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using SerializeHelper;
using Xunit;
using BuildInfo = EasDataTransfer.DTO.Releaser.BuildInfo;
using NugetPackageVersion = EasDataTransfer.DTO.Releaser.NugetPackageVersion;
using SourceFileInfo = AssemblyVersionChecker.Model.SingleFileInfo;

namespace Releaser.Tests
{
    /// <summary>
    /// The release protocol and its BuildInfo.json. The protocol names the selected profile, which
    /// SettingsHelper holds, hence the collection.
    /// </summary>
    [Collection("SettingsHelper")]
    public class ProtocolHelperTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _outDir;
        /// <summary>
        /// A unique profile name, so the protocol line and the profile file cannot be confused with
        /// those of any other run.
        /// </summary>
        private readonly string _profileName = "p" + Guid.NewGuid().ToString("N");
        private readonly Settings _settings = new Settings
        {
            Projectname = "Demo",
            VersionFromVersionPath = new ModuleVersion("2.3.4.5")
        };

        public ProtocolHelperTests()
        {
            _outDir = Path.Combine(_root, "out");
            var project = Path.Combine(_root, "src", "App");
            Directory.CreateDirectory(project);
            File.WriteAllText(Path.Combine(project, "App.csproj"),
                "<Project><ItemGroup><PackageReference Include=\"Newtonsoft.Json\" Version=\"13.0.3\" /></ItemGroup></Project>");
            File.WriteAllText(Path.Combine(project, "packages.config"),
                "<packages><package id=\"Dapper\" version=\"2.0.0\" targetFramework=\"net48\" /></packages>");
            _settings.Solutions.Add(new Solution { Name = "Demo", SolutionPath = Path.Combine(_root, "src") });
            // $PROJECTNAME$ is replaced by Projectname, so the protocol is expected at
            // out/Demo-protocol.txt.
            _settings.ProtocolSettings.ProtocolDestinationPath = Path.Combine(_outDir, "$PROJECTNAME$-protocol.txt");
            // Selecting every enum value makes the protocol contain all the lines checked below.
            _settings.ProtocolSettings.SelectedProtocolContent = Enum.GetValues<ProtocolContent>().ToList();
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
            // Removes this test's profile XML from the shared profiles folder, since
            // SettingsHelper.ProfilesPath lies outside _root.
            File.Delete(Path.Combine(SettingsHelper.ProfilesPath, _profileName + ".xml"));
        }

        [Fact]
        public void GenerateProtocol_WritesProtocolAndBuildInfo_WithTheSelectedProfile()
        {
            // The program started with --profile sets only SettingsHelper's profile.
            SettingsHelper.SelectedProfile = new Profile(_profileName);
            var files = new List<SourceFileInfo> { new SourceFileInfo { Filename = "App.dll", FileVersion = new Version(2, 3, 4, 5), FileHash = "abc" } };

            var successful = ProtocolHelper.GenerateProtocol(_settings, new LogHelper(), files, "builder", out var result);

            Assert.True(successful);
            Assert.True(result.Successful);
            var protocol = File.ReadAllText(Path.Combine(_outDir, "Demo-protocol.txt"));
            // Each value is matched with the newlines around it, so it must stand alone on its
            // line.
            Assert.Contains("\nBuild Version = 2.3.4.5\n", protocol);
            Assert.Contains("\nUsed Releaser Configuration = " + _profileName + "\n", protocol);
            Assert.Contains("\nWindows User = builder\n", protocol);
            Assert.EndsWith("\nApp.dll = 2.3.4.5", protocol);

            // No BuildInfoFilePath is set, and the BuildInfo.json is expected in the same folder
            // as the protocol.
            var buildInfo = new Deserializer().OpenFromJson<BuildInfo>(_outDir, "BuildInfo.json", out var read);
            Assert.True(read.Successful, read.Error);
            Assert.Equal(("Demo", "2.3.4.5", "builder"), (buildInfo.Name, buildInfo.Version, buildInfo.WindowsUser));
            // Only the suffix after " - " is fixed by this test.
            Assert.EndsWith(" - " + _profileName, buildInfo.ReleaserConfiguration);
            Assert.Equal(("App.dll", "2.3.4.5", "abc"), (buildInfo.Files.Single().Filename, buildInfo.Files.Single().FileVersion, buildInfo.Files.Single().FileHash));
            // Packages are expected ordered by id. Only the packages.config entry carries a target
            // framework; the PackageReference gives null.
            Assert.Equal(new[]
                {
                    ("Dapper", "2.0.0", "net48", NugetPackageVersion.PackageSource.PackageConfig),
                    ("Newtonsoft.Json", "13.0.3", (string)null, NugetPackageVersion.PackageSource.ProjectFile)
                },
                buildInfo.NugetPackageVersions.Select(x => (x.PackageID, x.Version, x.TargetFramework, x.Source)).ToArray());
        }

        [Fact]
        public void GenerateProtocol_WithoutFileInfosOrCompareDestination_ReadsTheBuildPath()
        {
            // With null file infos and no compare destination, the file list is expected to come
            // from BinariesPath, where the copied assembly is the only file.
            _settings.BinariesPath = Directory.CreateDirectory(Path.Combine(_root, "bin")).FullName;
            // A real assembly from the test output folder, so the file has version information to
            // read.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "xunit.core.dll"), Path.Combine(_settings.BinariesPath, "xunit.core.dll"));

            Assert.True(ProtocolHelper.GenerateProtocol(_settings, new LogHelper(), null, "builder", out _));

            var buildInfo = new Deserializer().OpenFromJson<BuildInfo>(_outDir, "BuildInfo.json", out _);
            Assert.Equal("xunit.core.dll", Assert.Single(buildInfo.Files).Filename);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GenerateProtocol_NoOutputPathOrUnwritableBuildInfo_FailsWithUnsuccessfulResult(bool outputPathMissing)
        {
            // true: no protocol destination at all; false: the destination is valid but the
            // BuildInfo path cannot be created.
            if (outputPathMissing)
                _settings.ProtocolSettings.ProtocolDestinationPath = null;
            else
            {
                // A folder below a file cannot be written to.
                Directory.CreateDirectory(_root);
                File.WriteAllText(Path.Combine(_root, "blocker.txt"), "");
                // The protocol path stays valid, so only the BuildInfo.json write can fail.
                _settings.ProtocolSettings.BuildInfoFilePath = Path.Combine(_root, "blocker.txt", "sub", "BuildInfo.json");
            }

            var successful = ProtocolHelper.GenerateProtocol(_settings, new LogHelper(), new List<SourceFileInfo>(), null, out var result);

            Assert.False(successful);
            Assert.False(result.Successful);
            // For the unwritable path only a non-empty message is checked, not its exact text.
            if (outputPathMissing)
                Assert.Equal("Output path not set for protocol!", result.ShortMessage);
            else
                Assert.False(string.IsNullOrEmpty(result.ShortMessage));
        }
    }
}
