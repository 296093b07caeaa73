/*
 * Tests the three entry points Copier, Compressor and DeCompressor on real files in a per-test
 * temporary folder. Write and P build paths relative to that folder. Zip wraps CompressToZipfile
 * and fails the test unless the call succeeds. RandomBytes gives repeatable content for the
 * progress tests. The Copier tests cover explicit and implied destinations, overwrite, the
 * write-access check, moving and a missing source. The Compressor and DeCompressor tests cover
 * each element kind, passwords, compression level, progress, overwrite, extracting part of an
 * archive and unsupported types. Failures are read from the returned result's Successful, Message
 * and Exception; they are not caught.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileManagementHelper;
using FileManagementHelper.Helper;
using FileManagementHelper.Model;
using Ionic.Zip;
using Xunit;

namespace Releaser.Tests
{
    public class FileManagementHelperTests : IDisposable
    {
        /// <summary>
        /// Unique per instance; Dispose deletes it recursively, so every path a test uses must lie
        /// under it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "fmh-" + Guid.NewGuid());

        public FileManagementHelperTests() => Directory.CreateDirectory(_root);

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Creates any missing parent folders before writing, so a nested path such as
        /// src/sub/b.txt needs one call; returns the full path for use as a source or destination.
        /// </summary>
        private string Write(string relativePath, string content)
        {
            var path = Path.Combine(_root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Only joins the path and creates nothing, so it suits destinations that the code under
        /// test has to make itself.
        /// </summary>
        private string P(string relativePath) => Path.Combine(_root, relativePath);

        private static byte[] RandomBytes(int length)
        {
            var bytes = new byte[length];
            // The fixed seed gives the same bytes on every run, so progress counts stay
            // repeatable.
            new Random(1).NextBytes(bytes);
            return bytes;
        }

        // ---- Copier ----

        [Fact]
        public void CopyMoveFiles_CopiesFilesAsTheAppDoes_WithProgress()
        {
            // The two sources include one in a subfolder; each destination is the source path with
            // src swapped for dst, so the copy itself must create dst/sub.
            var sources = new[] { Write("src/a.txt", "A"), Write("src/sub/b.txt", "B") };
            var progresses = new List<Progress>();

            var result = Copier.CopyMoveFiles(sources.Select(x => new FileToCopy(x, x.Replace(P("src"), P("dst")))),
                new CopyFileSettings { OnPercentCompleted = progresses.Add });

            Assert.True(result.Successful, result.Message);
            Assert.Equal("A", File.ReadAllText(P("dst/a.txt")));
            Assert.Equal("B", File.ReadAllText(P("dst/sub/b.txt")));
            // The last report must reach 100 percent, and every message must carry its own percent
            // in the form " N% (".
            Assert.Equal(100, progresses.Last().Percent);
            Assert.All(progresses, x => Assert.Contains($" {x.Percent}% (", x.Message));
        }

        [Fact]
        public void CopyMoveFiles_FoldersAndFilesWithoutOwnDestination()
        {
            var file = Write("loose.txt", "L");
            Write("dir/a.txt", "A");
            Write("dir/sub/b.txt", "B");
            // An empty subfolder checks that a directory copy keeps empty folders as well as
            // files.
            Directory.CreateDirectory(P("dir/empty"));

            // A FileToCopy with no destination of its own goes into the folder passed as the
            // second argument, under its own name.
            var single = Copier.CopyMoveFiles(new[] { new FileToCopy(file) }, P("single"));
            // The directory has its own destination, own, which takes precedence over the shared
            // dst; only the loose file uses dst.
            var result = Copier.CopyMoveFiles(new ICopyElement[] { new FileToCopy(file), new DirectoryToCopy(P("dir"), P("own")) }, P("dst"));

            Assert.True(single.Successful, single.Message);
            Assert.True(result.Successful, result.Message);
            Assert.Equal("L", File.ReadAllText(P("single/loose.txt")));
            Assert.Equal("L", File.ReadAllText(P("dst/loose.txt")));
            Assert.Equal("B", File.ReadAllText(P("own/sub/b.txt")));
            Assert.True(Directory.Exists(P("own/empty")));
            // Nothing from dir reached dst, confirming the DirectoryToCopy's own destination won.
            Assert.False(Directory.Exists(P("dst/sub")));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CopyMoveFiles_Overwrite(bool overwrite)
        {
            var source = Write("src.txt", "new");
            var destination = Write("dst.txt", "old");

            // The destination already exists: the test expects failure that leaves old without
            // Overwrite, and success that writes new with it.
            var result = Copier.CopyMoveFiles(new[] { new FileToCopy(source, destination) }, new CopyFileSettings { Overwrite = overwrite });

            Assert.Equal(overwrite, result.Successful);
            Assert.Equal(overwrite ? "new" : "old", File.ReadAllText(destination));
        }

        [Fact]
        public void CopyMoveFiles_CheckWriteAccess_StopsBeforeCopyingWhenATargetIsLocked()
        {
            // The destination of a.txt does not exist yet; the destination of b.txt exists and is
            // locked below.
            var elements = new[] { new FileToCopy(Write("a.txt", "A"), P("dst/a.txt")), new FileToCopy(Write("b.txt", "B"), Write("dst/b.txt", "old")) };

            OperationResult result;
            // FileShare.None refuses every other open of dst/b.txt until the using block ends, so
            // the target is not writable during the call.
            using (new FileStream(P("dst/b.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                result = Copier.CopyMoveFiles(elements, new CopyFileSettings { Overwrite = true, CheckWriteAccess = true });
            }

            Assert.False(result.Successful);
            // a.txt comes first in the list yet was not copied, so the write-access check covers
            // all targets before any copy begins.
            Assert.False(File.Exists(P("dst/a.txt")));
        }

        [Fact]
        public void CopyMoveFiles_RemoveSource_MovesFilesAndFolders()
        {
            var single = Write("single.txt", "S");
            var file = Write("f.txt", "F");
            Write("dir/sub/b.txt", "B");
            // One settings object drives both calls; RemoveSource turns each copy into a move.
            var settings = new CopyFileSettings { RemoveSource = true };

            var singleResult = Copier.CopyMoveFiles(new[] { new FileToCopy(single) }, P("dst"), settings);
            var result = Copier.CopyMoveFiles(new ICopyElement[] { new FileToCopy(file), new DirectoryToCopy(P("dir")) }, P("dst"), settings);

            Assert.True(singleResult.Successful, singleResult.Message);
            Assert.True(result.Successful, result.Message);
            // All three files end up in dst; the directory's contents go in without a dir level,
            // as b.txt at dst/sub shows.
            Assert.Equal(new[] { "S", "F", "B" }, new[] { "dst/single.txt", "dst/f.txt", "dst/sub/b.txt" }.Select(x => File.ReadAllText(P(x))));
            Assert.False(File.Exists(single));
            Assert.False(File.Exists(file));
            // The moved source directory is gone as a whole, not just emptied.
            Assert.False(Directory.Exists(P("dir")));
        }

        [Fact]
        public void CopyMoveFiles_MissingSource_ReturnsFailure()
        {
            var result = Copier.CopyMoveFiles(new[] { new FileToCopy(P("missing.txt"), P("dst.txt")) });

            Assert.False(result.Successful);
            // The call returns the underlying exception in the result instead of throwing it.
            Assert.IsType<FileNotFoundException>(result.Exception);
        }

        // ---- Compressor ----

        private string Zip(string name, CompressorSettings settings, params IFileToCompress[] files)
        {
            // Fails the test on any unsuccessful compression, so callers get back a path to a
            // finished archive.
            var zipPath = P(name);
            var result = Compressor.CompressToZipfile(files, zipPath, settings);
            Assert.True(result.Successful, result.Message);
            return zipPath;
        }

        [Fact]
        public void CompressToZipfile_FilesFoldersBytesAndStrings_WithPasswordAndComment()
        {
            var file = Write("f.txt", "file");
            Write("dir/sub/d.txt", "dir");

            // One element of each kind. For file and directory elements PathInArchive names a
            // folder; for byte and string elements it is the full entry path, as the reads below
            // show.
            var zipPath = Zip("a.zip", new CompressorSettings { ArchivePassword = "secret", Comment = "note" },
                new FileToCompress { FilePath = file, PathInArchive = "docs" },
                new DirectoryToCompress { DirectoryPath = P("dir"), PathInArchive = "data" },
                new ByteArrayToCompress { PathInArchive = "bin/b.bin", FileContent = new byte[] { 1, 2, 3 } },
                new StringToCompress { PathInArchive = "s.txt", StringFileContent = "text" });

            using var zip = ZipFile.Read(zipPath);
            Assert.Equal("note", zip.Comment);
            // Setting ArchivePassword alone is expected to give WinZip AES-256 on every file
            // entry.
            Assert.All(zip.Entries.Where(x => !x.IsDirectory), x => Assert.Equal(EncryptionAlgorithm.WinZipAes256, x.Encryption));
            // Extracts one entry with the password and joins its bytes as numbers, so the
            // comparisons below are on bytes and not on decoded text.
            string Read(string entry)
            {
                using var stream = new MemoryStream();
                zip[entry].ExtractWithPassword(stream, "secret");
                return string.Join(",", stream.ToArray());
            }
            // The file keeps its name under docs, and the directory's contents keep their relative
            // paths under data.
            Assert.Equal(string.Join(",", "file"u8.ToArray()), Read("docs/f.txt"));
            Assert.Equal(string.Join(",", "dir"u8.ToArray()), Read("data/sub/d.txt"));
            Assert.Equal("1,2,3", Read("bin/b.bin"));
            Assert.Equal(string.Join(",", "text"u8.ToArray()), Read("s.txt"));
            // Reading without the password must throw, which shows the entries really are
            // encrypted.
            Assert.Throws<BadPasswordException>(() => zip["s.txt"].Extract(Stream.Null));
        }

        [Theory]
        [InlineData(CompressionLevel.None, CompressionMethod.None)]
        [InlineData(CompressionLevel.Ultra, CompressionMethod.Deflate)]
        public void CompressToZipfile_CompressionLevel(CompressionLevel level, CompressionMethod expectedMethod)
        {
            // Ten thousand identical characters shrink a great deal under Deflate, so the size
            // check can tell stored entries from compressed ones.
            var zipPath = Zip("l.zip", new CompressorSettings { CompressionLevel = level },
                new StringToCompress { PathInArchive = "s.txt", StringFileContent = new string('x', 10000) });

            using var zip = ZipFile.Read(zipPath);
            Assert.Equal(expectedMethod, zip["s.txt"].CompressionMethod);
            // At level None the entry is stored, so its compressed size is at least the 10,000
            // input bytes; at Ultra it must be smaller.
            Assert.Equal(level == CompressionLevel.None, zip["s.txt"].CompressedSize >= 10000);
        }

        [Fact]
        public void CompressToZipfile_ReportsProgress()
        {
            var file = P("big.bin");
            File.WriteAllBytes(file, RandomBytes(600 * 1024));
            var percents = new List<Progress>();
            var bytes = new List<Progress>();

            // Byte callbacks come every 100 KB of the 600 KB input, roughly six steps, so the test
            // allows two to six reports.
            Zip("p.zip", new CompressorSettings { OnPercentCompleted = percents.Add, OnByteWritten = bytes.Add, OnByteWrittenExecutionBytes = 100 * 1024 },
                new FileToCompress { FilePath = file });

            Assert.Equal(100, percents.Last().Percent);
            Assert.All(percents, x => Assert.StartsWith($"Compressing {x.Percent}% ", x.Message));
            Assert.InRange(bytes.Count, 2, 6);
            // Every byte report carries the full input size, 600 × 1024 = 614,400 bytes.
            Assert.All(bytes, x => Assert.Equal(600 * 1024, x.ByteTotal));
        }

        [Fact]
        public void CompressToZipfile_MissingFile_ReturnsFailureAndWritesNoArchive()
        {
            // Null settings are accepted; the missing source must fail the call before any archive
            // file appears.
            var result = Compressor.CompressToZipfile(new[] { new FileToCompress { FilePath = P("missing.txt") } }, P("m.zip"), null);

            Assert.False(result.Successful);
            Assert.IsType<FileNotFoundException>(result.Exception);
            Assert.False(File.Exists(P("m.zip")));
        }

        // ---- DeCompressor ----

        [Fact]
        public void DecompressFile_WithPassword_ReportsProgress()
        {
            File.WriteAllBytes(P("big.bin"), RandomBytes(300 * 1024));
            // 300 KB of data goes into an archive with a password, placed under folder x, so
            // extraction must recreate x/big.bin byte for byte.
            var zipPath = Zip("p.zip", new CompressorSettings { ArchivePassword = "secret" },
                new FileToCompress { FilePath = P("big.bin"), PathInArchive = "x" });
            var percents = new List<Progress>();

            // The same password has to be given for extraction; each progress message starts with
            // Decompressing and its percent.
            var result = DeCompressor.DecompressFile(zipPath, P("out"), new DeCompressorSettings { ArchivePassword = "secret", OnPercentCompleted = percents.Add });

            Assert.True(result.Successful, result.Message);
            Assert.Equal(File.ReadAllBytes(P("big.bin")), File.ReadAllBytes(P("out/x/big.bin")));
            Assert.Equal(100, percents.Last().Percent);
            Assert.All(percents, x => Assert.StartsWith($"Decompressing {x.Percent}% ", x.Message));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DecompressFile_Overwrite(bool overwrite)
        {
            var zipPath = Zip("o.zip", null, new StringToCompress { PathInArchive = "s.txt", StringFileContent = "new" });
            // A file already sits at out/s.txt, so OverwriteOnExtract decides which content
            // remains; the call succeeds either way.
            Write("out/s.txt", "old");

            var result = DeCompressor.DecompressFile(zipPath, P("out"), new DeCompressorSettings { OverwriteOnExtract = overwrite });

            Assert.True(result.Successful, result.Message);
            Assert.Equal(overwrite ? "new" : "old", File.ReadAllText(P("out/s.txt")));
        }

        [Theory]
        [InlineData(true, "a.dll,sub/b.dll")]
        [InlineData(false, "app/bin/a.dll")]
        public void DecompressFile_ContentSelector(bool relative, string expected)
        {
            // Four entries: two dll files under app/bin, one of them nested, a non-dll under
            // app/bin, and a dll outside it; the selector aims at app/bin with *.dll.
            var zipPath = Zip("c.zip", null,
                new StringToCompress { PathInArchive = "app/bin/a.dll", StringFileContent = "a" },
                new StringToCompress { PathInArchive = "app/bin/sub/b.dll", StringFileContent = "b" },
                new StringToCompress { PathInArchive = "app/bin/readme.txt", StringFileContent = "r" },
                new StringToCompress { PathInArchive = "other/c.dll", StringFileContent = "c" });

            var result = DeCompressor.DecompressFile(zipPath, P("out"), new DeCompressorSettings
            {
                ArchiveContentSelectorSettings = new ArchiveContentSelectorSettings { PathInArchive = "app/bin", SearchMask = "*.dll", ExtractRelative = relative }
            });

            Assert.True(result.Successful, result.Message);
            var extracted = Directory.GetFiles(P("out"), "*", SearchOption.AllDirectories).Select(x => Path.GetRelativePath(P("out"), x).Replace('\\', '/')).OrderBy(x => x);
            // Relative extraction strips app/bin and yields a.dll and sub/b.dll; without it the
            // full archive path is kept and only app/bin/a.dll is expected, without the nested
            // file.
            Assert.Equal(expected, string.Join(",", extracted));
        }

        [Theory]
        [InlineData("a.LZip", "Extension .LZip is not supported yet!")]
        [InlineData("a.txt", "File not supported")]
        public void DecompressFile_UnsupportedArchiveType_ReturnsFailure(string name, string expectedMessage)
        {
            // The archive type follows from the extension alone. .LZip is known but unsupported,
            // and .txt is not known at all; each gets its own message.
            var result = DeCompressor.DecompressFile(Write(name, "x"), P("out"), new DeCompressorSettings());

            Assert.False(result.Successful);
            Assert.Equal(expectedMessage, result.Message);
        }
    }
}
