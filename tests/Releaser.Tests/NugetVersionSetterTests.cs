/*
 * Tests that NugetVersionSetter compares the package versions in a solution's csproj and
 * packages.config files with those listed in a BuildInfo.json, and writes back only the selected
 * differences. The constructor builds a small solution in a fresh temporary folder. It also saves
 * a BuildInfo.json through the Serializer and registers the solution with an ignore pattern in the
 * settings. Each test calls GetChanges, which returns the change list through an out parameter;
 * the first test then hands that data to ApplyChanges. Dispose removes the whole temporary tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EasDataTransfer.DTO.Releaser;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using SerializeHelper;
using Xunit;

namespace Releaser.Tests
{
    /// <summary>
    /// Setting the package versions of a solution to those of another release's BuildInfo.json.
    /// Paths go through ReplaceWildcards (SettingsHelper), hence the collection.
    /// </summary>
    [Collection("SettingsHelper")]
    public class NugetVersionSetterTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own GUID-named folder, so repeated or parallel runs never
        /// share files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _csproj;
        private readonly string _packagesConfig;
        private readonly string _buildInfoFile;
        private readonly Settings _settings = new Settings();

        public NugetVersionSetterTests()
        {
            var src = Path.Combine(_root, "src");
            _csproj = Path.Combine(src, "App", "App.csproj");
            _packagesConfig = Path.Combine(src, "Legacy", "packages.config");
            Directory.CreateDirectory(Path.GetDirectoryName(_csproj));
            Directory.CreateDirectory(Path.GetDirectoryName(_packagesConfig));
            // Three references cover three cases: one version to raise, one whose BuildInfo
            // version is lower, and one matched by the ignore pattern set at the end of the
            // constructor.
            File.WriteAllText(_csproj,
                "<Project Sdk=\"Microsoft.NET.Sdk\"><ItemGroup>" +
                "<PackageReference Include=\"Newtonsoft.Json\" Version=\"12.0.1\" />" +
                "<PackageReference Include=\"Serilog\" Version=\"2.10.0\" />" +
                "<PackageReference Include=\"Internal.Tools\" Version=\"1.0.0\" />" +
                "</ItemGroup></Project>");
            // Dapper's version here equals the BuildInfo one, so it yields no change.
            // Newtonsoft.Json appears again, giving a second change in a second file.
            File.WriteAllText(_packagesConfig,
                "<packages>" +
                "<package id=\"Newtonsoft.Json\" version=\"12.0.1\" targetFramework=\"net48\" />" +
                "<package id=\"Dapper\" version=\"2.0.0\" targetFramework=\"net48\" />" +
                "</packages>");

            // BuildInfo.json as a release's protocol step writes it.
            var infoDir = Directory.CreateDirectory(Path.Combine(_root, "info")).FullName;
            // Internal.Tools differs here (2.0.0 against 1.0.0), yet the test expects it neither
            // listed nor written, which is what the "Internal.*" pattern below accounts for.
            var buildInfo = new BuildInfo
            {
                Name = "Other",
                NugetPackageVersions = new List<NugetPackageVersion>
                {
                    new NugetPackageVersion { PackageID = "Newtonsoft.Json", Version = "13.0.3" },
                    new NugetPackageVersion { PackageID = "Serilog", Version = "2.9.0" },
                    new NugetPackageVersion { PackageID = "Internal.Tools", Version = "2.0.0" },
                    new NugetPackageVersion { PackageID = "Dapper", Version = "2.0.0" }
                }
            };
            Assert.True(new Serializer().SaveObjectToJson(buildInfo, infoDir, "BuildInfo.json").Successful);
            _buildInfoFile = Path.Combine(infoDir, "BuildInfo.json");
            // The serializer joins folder and name with a backslash, as on Windows; on Linux that is
            // another file beside the folder, so the path the user picks gets a copy of it.
            if (!File.Exists(_buildInfoFile)) File.Copy(infoDir + @"\BuildInfo.json", _buildInfoFile);

            _settings.Solutions.Add(new Solution { Name = "Demo", SolutionPath = src, Active = true });
            _settings.VersionCompareSettings.NugetsToIgnoreCsv = "Internal.*";
        }

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Loads the XML file and returns the version attribute of the one element whose id
        /// attribute equals id. Single throws if the package is missing or listed twice, so each
        /// assertion also checks that the entry is still unique.
        /// </summary>
        private static string Attribute(string file, string element, string idAttribute, string id, string versionAttribute) =>
            XDocument.Load(file).Descendants(element).Single(x => x.Attribute(idAttribute)?.Value == id).Attribute(versionAttribute)?.Value;

        [Fact]
        public void GetChanges_ListsDifferences_ApplyChanges_WritesTheSelectedOnes_InCsprojAndPackagesConfig()
        {
            var result = NugetVersionSetter.GetChanges(_settings, out var data, _buildInfoFile);

            Assert.True(result.Successful, result.ShortMessage);
            // Each change is reduced to a tuple with the bare file name, so the assertions do not
            // depend on the temporary path.
            var changes = data.Changes.Select(x => (Path.GetFileName(x.Filename), x.PackageName, x.CurrentVersion, x.BuildinfoVersion, x.ApplyUpdate)).ToList();
            // Three changes: Newtonsoft.Json in both files plus the Serilog downgrade. Dapper has
            // equal versions and Internal.Tools is ignored.
            Assert.Equal(3, changes.Count);
            Assert.Contains(("App.csproj", "Newtonsoft.Json", "12.0.1", "13.0.3", true), changes);
            // A downgrade is listed but not selected.
            Assert.Contains(("App.csproj", "Serilog", "2.10.0", "2.9.0", false), changes);
            Assert.Contains(("packages.config", "Newtonsoft.Json", "12.0.1", "13.0.3", true), changes);

            // Only entries with ApplyUpdate true are written, so two of the three: both
            // Newtonsoft.Json entries.
            var applied = NugetVersionSetter.ApplyChanges(data);

            Assert.True(applied.Successful);
            Assert.Equal("2 Changes successfuly writen", applied.ShortMessage);
            Assert.Equal("13.0.3", Attribute(_csproj, "PackageReference", "Include", "Newtonsoft.Json", "Version"));
            // Serilog keeps 2.10.0 because its downgrade was listed but not selected.
            Assert.Equal("2.10.0", Attribute(_csproj, "PackageReference", "Include", "Serilog", "Version"));
            Assert.Equal("1.0.0", Attribute(_csproj, "PackageReference", "Include", "Internal.Tools", "Version"));
            Assert.Equal("13.0.3", Attribute(_packagesConfig, "package", "id", "Newtonsoft.Json", "version"));
            Assert.Equal("2.0.0", Attribute(_packagesConfig, "package", "id", "Dapper", "version"));
        }

        [Fact]
        public void GetChanges_WithoutBuildInfoFile_Fails()
        {
            // The path lies inside the test folder, but no file was ever written there.
            var result = NugetVersionSetter.GetChanges(_settings, out _, Path.Combine(_root, "missing.json"));

            Assert.False(result.Successful);
            Assert.Equal("BuildInfo.json file does not exist", result.ShortMessage);
        }
    }
}
