/*
 * Runs the release helper's copy and zip operations on a throwaway folder tree. Each test builds a
 * source folder holding two files, one of them in a subfolder. It wraps that folder in a
 * CopyOperation or ZipOperation and runs it through CopyZipOperationHelper with a new LogHelper
 * and the instance's Settings. It then checks the files on disk, or reads the entries back with
 * Ionic.Zip. Settings belongs to one test instance, so a test may add path variables to it, as the
 * content-file test does to resolve $OUT$. Dispose removes the whole tree, including any release
 * or out folders the operations created inside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EAS.DevExpressGenericDialogs.Helper;
using EasDataTransfer.DTO.Releaser;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using SerializeHelper;
using Xunit;

namespace Releaser.Tests
{
    /// <summary>
    /// Copy and zip operations. A release runs them with the loading bar shown (showProcess true,
    /// WPF); here they run with it off, which leaves the copy and zip work itself the same. Paths go
    /// through ReplaceWildcards (SettingsHelper), hence the collection.
    /// </summary>
    [Collection("SettingsHelper")]
    public class CopyZipOperationHelperTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder for each test instance, so runs never share files; every source and
        /// destination in these tests lies under it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _source;
        /// <summary>
        /// Holds no path variables unless a test adds them; every helper call receives it for the
        /// wildcard replacement of its paths.
        /// </summary>
        private readonly Settings _settings = new Settings();

        public CopyZipOperationHelperTests()
        {
            // Source tree: bin/app.config holding new and bin/sub/lib.txt holding lib. The tests
            // count exactly these two files, so adding one here changes the counts and name lists
            // asserted below.
            _source = Path.Combine(_root, "bin");
            Directory.CreateDirectory(Path.Combine(_source, "sub"));
            File.WriteAllText(Path.Combine(_source, "app.config"), "new");
            File.WriteAllText(Path.Combine(_source, "sub", "lib.txt"), "lib");
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void CopyFiles_Folder_OverwritesExistingFilesWhenOverwriteIsSet()
        {
            var destination = Directory.CreateDirectory(Path.Combine(_root, "release")).FullName;
            // A pre-existing app.config with other content makes the overwrite visible; a copy
            // that skipped it would leave old here.
            File.WriteAllText(Path.Combine(destination, "app.config"), "old");
            var operation = new CopyOperation { Name = "Release", SourceFolder = _source, DestinationPath = destination, Overwrite = true };

            CopyZipOperationHelper.CopyFiles(operation, new LogHelper(), _settings);

            Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "app.config")));
            // The file from the subfolder shows the copy recurses and recreates sub at the
            // destination.
            Assert.Equal("lib", File.ReadAllText(Path.Combine(destination, "sub", "lib.txt")));
        }

        [Fact]
        public void BlankExcludes_ExcludeNothing_InCopyAndZip()
        {
            var destination = Path.Combine(_root, "release");
            // An empty Excludes string, which the test expects to exclude nothing in both
            // operations.
            var copy = new CopyOperation { Name = "Copy", SourceFolder = _source, DestinationPath = destination, Excludes = "" };
            // The out folder does not exist yet, so the zip call has to create the parent folder
            // of DestinationFile.
            var zipFile = Path.Combine(_root, "out", "rel.zip");
            var zip = new ZipOperation { Name = "Zip", SourceFolder = _source, DestinationFile = zipFile, Excludes = "" };

            CopyZipOperationHelper.CopyFiles(copy, new LogHelper(), _settings);
            CopyZipOperationHelper.ZipFiles(zip, new LogHelper(), _settings);

            // Two means app.config and sub/lib.txt both arrived; a blank exclude taken as a
            // match-everything pattern would give zero.
            Assert.Equal(2, Directory.GetFiles(destination, "*", SearchOption.AllDirectories).Length);
            using var archive = Ionic.Zip.ZipFile.Read(zipFile);
            // Directory entries are skipped, so only the two file entries are counted.
            Assert.Equal(2, archive.Entries.Count(x => !x.IsDirectory));
        }

        [Fact]
        public void ZipFiles_AppendWithOverwriteOn_ExtendsTheExistingZip()
        {
            var zipFile = Path.Combine(_root, "out", "rel.zip");
            var extra = Path.Combine(_root, "extra.txt");
            File.WriteAllText(extra, "extra");
            // First a plain zip of the whole source folder, which creates rel.zip with two file
            // entries.
            CopyZipOperationHelper.ZipFiles(new ZipOperation { Name = "Zip", SourceFolder = _source, DestinationFile = zipFile }, new LogHelper(), _settings);

            // This operation has no SourceFolder, only one extra file, and targets the zip made
            // above.
            var append = new ZipOperation { Name = "Append", DestinationFile = zipFile, AppendToExistingZipfile = true, SourceFiles = new List<string> { extra } };
            Assert.True(append.Overwrite); // the default
            CopyZipOperationHelper.ZipFiles(append, new LogHelper(), _settings);

            using var archive = Ionic.Zip.ZipFile.Read(zipFile);
            // The two original entries survived and extra.txt joined them, so with Overwrite at
            // its default the existing zip was extended rather than replaced.
            Assert.Equal(new[] { "app.config", "extra.txt", "lib.txt" }, archive.Entries.Where(x => !x.IsDirectory).Select(x => Path.GetFileName(x.FileName)).OrderBy(x => x).ToArray());
        }

        [Fact]
        public void ZipFiles_WithContentFile_BesideTheResolvedZip_ListsEachFileWithItsLastWriteTime()
        {
            // Every source file gets one write time and a different access time, so the listed
            // ModifyDate can match only if it comes from the last write time.
            var written = new DateTime(2020, 5, 17, 10, 30, 0);
            foreach (var file in Directory.GetFiles(_source, "*", SearchOption.AllDirectories))
            {
                File.SetLastWriteTime(file, written);
                File.SetLastAccessTime(file, new DateTime(2021, 1, 1));
            }
            var outDir = Path.Combine(_root, "out");
            // Through this variable $OUT$ resolves to _root, so the zip should land at
            // _root/out/rel.zip.
            _settings.PathVariables = new List<PathVariable> { new PathVariable { Name = "OUT", Value = _root } };
            File.WriteAllText(Path.Combine(_root, "extra.txt"), "extra");
            File.SetLastWriteTime(Path.Combine(_root, "extra.txt"), written);
            var operation = new ZipOperation { Name = "Zip", SourceFolder = _source, DestinationFile = Path.Combine("$OUT$", "out", "rel.zip"), CreateZipContentFile = true,
                SourceFiles = new List<string> { Path.Combine("$OUT$", "extra.txt") } };

            CopyZipOperationHelper.ZipFiles(operation, new LogHelper(), _settings);

            // The zip exists at the resolved path rather than under a literal $OUT$ folder.
            Assert.True(File.Exists(Path.Combine(outDir, "rel.zip")));
            // The content file lies beside the zip and carries its name, rel, with .content.xml as
            // the extension.
            var content = new Deserializer().OpenFromXml<ZipFileContent>(outDir, "rel.content.xml", out var read);
            Assert.True(read.Successful, read.Error);
            // The listing covers the files from SourceFolder and from SourceFiles alike, by bare
            // file name.
            Assert.Equal(new[] { "app.config", "extra.txt", "lib.txt" }, content.SingleFileInfos.Select(x => x.Filename).OrderBy(x => x).ToArray());
            Assert.All(content.SingleFileInfos, x => Assert.Equal(written, x.ModifyDate));
        }
    }
}
