/*
 * Tests NuspecGenerationHelper.GatherNugetDependencies, which collects the package ids and
 * versions referenced under a solution's path into a dictionary keyed by package id. The
 * constructor writes an app project, a nested library project with another Serilog version, and a
 * legacy packages.config. One test checks which source wins when versions differ and what is
 * recorded for each package. The other checks that requesting one specific dependency with
 * conflicting versions throws instead.
 */
using System;
using System.IO;
using System.Linq;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using Xunit;

namespace Releaser.Tests
{
    /// <summary>
    /// Gathering the package versions a solution references, which the nuspec dependencies with
    /// auto versioning and the protocol's NuGet list are made from. GenerateNuspec itself starts with
    /// the loading bar (WPF) and cannot run here. Paths go through ReplaceWildcards (SettingsHelper).
    /// </summary>
    [Collection("SettingsHelper")]
    public class NuspecGenerationHelperTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly Settings _settings = new Settings();

        public NuspecGenerationHelperTests()
        {
            // Central.Managed has no Version attribute, and the first test expects it to be absent
            // from the result.
            Write(Path.Combine("App", "App.csproj"),
                "<Project><ItemGroup>" +
                "<PackageReference Include=\"Newtonsoft.Json\" Version=\"13.0.3\" />" +
                "<PackageReference Include=\"Serilog\" Version=\"2.10.0\" />" +
                "<PackageReference Include=\"Central.Managed\" />" +
                "</ItemGroup></Project>");
            // The library lies below the app, so the app's project file is read first.
            Write(Path.Combine("App", "Lib", "Lib.csproj"),
                "<Project><ItemGroup><PackageReference Include=\"Serilog\" Version=\"2.9.0\" /></ItemGroup></Project>");
            // Newtonsoft.Json 12.0.1 here conflicts with 13.0.3 in App.csproj. Project files are
            // read first, so 13.0.3 is expected to stay.
            Write(Path.Combine("Legacy", "packages.config"),
                "<packages>" +
                "<package id=\"Newtonsoft.Json\" version=\"12.0.1\" targetFramework=\"net48\" />" +
                "<package id=\"Dapper\" version=\"2.0.0\" targetFramework=\"net48\" />" +
                "</packages>");
            _settings.Solutions.Add(new Solution { Name = "Demo", SolutionPath = _root });
        }

        /// <summary>
        /// Writes content at a path relative to _root, creating any missing folders first.
        /// </summary>
        private void Write(string relativePath, string content)
        {
            var path = Path.Combine(_root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void GatherNugetDependencies_ProjectFilesThenPackagesConfig_FirstVersionWins()
        {
            var dependencies = NuspecGenerationHelper.GatherNugetDependencies(_settings, new EAS.DevExpressGenericDialogs.Helper.LogHelper());

            // The keys are compared in order, and the expected order is alphabetical rather than
            // the reading order (Newtonsoft.Json, Serilog, Dapper).
            Assert.Equal(new[] { "Dapper", "Newtonsoft.Json", "Serilog" }, dependencies.Keys.ToArray());
            Assert.Equal(("2.0.0", "net48", "packages.config", PackageSource.PackageConfig),
                (dependencies["Dapper"].Version, dependencies["Dapper"].TargetFramework, dependencies["Dapper"].Origin, dependencies["Dapper"].Source));
            Assert.Equal(("13.0.3", "App.csproj", PackageSource.ProjectFile),
                (dependencies["Newtonsoft.Json"].Version, dependencies["Newtonsoft.Json"].Origin, dependencies["Newtonsoft.Json"].Source));
            // 2.10.0 from App.csproj beats 2.9.0 from Lib.csproj, which is read later.
            Assert.Equal("2.10.0", dependencies["Serilog"].Version);
        }

        [Fact]
        public void GatherNugetDependencies_RequestedDependencyWithTwoVersions_Throws()
        {
            // Once a dependency is requested by id, the two Newtonsoft.Json versions (13.0.3 and
            // 12.0.1) count as a conflict rather than first-wins. The log helper is passed as null
            // here.
            var exception = Assert.Throws<Exception>(() =>
                NuspecGenerationHelper.GatherNugetDependencies(_settings, null, new NuspecDependency { PackageId = "Newtonsoft.Json" }));

            Assert.Equal("Cannot create dependency Newtonsoft.Json, multiple versions found, cannot continue!", exception.Message);
        }
    }
}
