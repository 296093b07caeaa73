/*
 * Tests the SerializeHelper library. It covers XML, JSON and binary round trips through Serializer
 * and Deserializer, encoding detection and rewriting, generic XML mapping to properties,
 * AppSettingsHelper with its backups and export/import callbacks, CryptoHelper, HashingHelper, and
 * DataSet serialization. Every test works in a fresh GUID folder under the temp path, which
 * Dispose deletes. Most tests share the Sample type, whose values AssertSample checks. Saving
 * without a file name uses the type name, and missing files or wrong data are expected to come
 * back as unsuccessful results, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SerializeHelper;
using SerializeHelper.Model;
using Xunit;

namespace Releaser.Tests
{
    public class SerializeHelperTests : IDisposable
    {
        /// <summary>
        /// Marked Serializable for the BinaryFormatter method; the other formats use its public
        /// properties.
        /// </summary>
        [Serializable]
        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public List<string> Items { get; set; }
        }

        /// <summary>
        /// The Count and Items elements of a Sample in the shape XmlSerializer writes, shared by
        /// tests that build their own XML around a name element.
        /// </summary>
        private const string SampleBody = "<Count>3</Count><Items><string>a</string><string>b</string></Items>";

        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _dir;
        private readonly Deserializer _deserializer = new Deserializer();

        public SerializeHelperTests()
        {
            _dir = Directory.CreateDirectory(Path.Combine(_root, "data")).FullName;
        }

        public void Dispose() => Directory.Delete(_root, true);

        // The library joins folder and file name with a backslash, as on Windows. On Linux that names a file
        // "data\<name>" beside the folder, still inside _root.
        private string InDir(string name) => _dir + @"\" + name;

        /// <summary>
        /// The name holds an umlaut, so an encoding mistake shows up as a different name in
        /// AssertSample.
        /// </summary>
        private static Sample NewSample() => new Sample { Name = "Müller", Count = 3, Items = new List<string> { "a", "b" } };

        private static void AssertSample(Sample actual)
        {
            Assert.NotNull(actual);
            Assert.Equal("Müller", actual.Name);
            Assert.Equal(3, actual.Count);
            Assert.Equal(new[] { "a", "b" }, actual.Items);
        }

        [Fact]
        public void Xml_SavedUnderTypeName_LoadsFromFileStringAndBytes()
        {
            // No file name is given, and the file is expected as Sample.xml, which InDir reads
            // below.
            Assert.True(new Serializer().SaveObjectToXml(NewSample(), _dir).Successful);

            AssertSample(_deserializer.OpenFromXml<Sample>(_dir, out var result));
            Assert.True(result.Successful);
            AssertSample(_deserializer.OpenFromXmlString<Sample>(File.ReadAllText(InDir("Sample.xml")), out _));
            AssertSample(_deserializer.OpenFromXmlByteArray<Sample>(File.ReadAllBytes(InDir("Sample.xml")), out _));
        }

        [Fact]
        public void Json_SavedUnderTypeName_LoadsFromFileAndString()
        {
            Assert.True(new Serializer().SaveObjectToJson(NewSample(), _dir).Successful);

            AssertSample(_deserializer.OpenFromJson<Sample>(_dir, out var result));
            Assert.True(result.Successful);
            AssertSample(_deserializer.OpenFromJsonString<Sample>(File.ReadAllText(InDir("Sample.json")), out _));
        }

        [Theory]
        [InlineData(BinarySerializationMethod.BianryFormatter)]
        [InlineData(BinarySerializationMethod.Salar)]
        [InlineData(BinarySerializationMethod.SalarWithCompression)]
        public void Binary_EachMethod_LoadsFromFileAndBytes(BinarySerializationMethod method)
        {
            // A null file name gives Sample.bin again; each method must read its own output both
            // from the file and from the bytes.
            Assert.True(new Serializer().SaveObjectToBinary(NewSample(), _dir, null, method).Successful);

            AssertSample(_deserializer.OpenFromBinary<Sample>(_dir, out var result, null, null, false, method));
            Assert.True(result.Successful);
            AssertSample(_deserializer.OpenFromByteArray<Sample>(File.ReadAllBytes(InDir("Sample.bin")), out result, null, method));
            Assert.True(result.Successful);
        }

        /// <summary>
        /// Other counts every deserialization in a static field, so the test can prove that none
        /// took place.
        /// </summary>
        [Serializable]
        public class Other
        {
            public static int Created;

            [System.Runtime.Serialization.OnDeserialized]
            private void Deserialized(System.Runtime.Serialization.StreamingContext context) => Created++;
        }

        [Fact]
        public void BinaryFormatter_DataOfAnotherType_IsNotCreated()
        {
            // Writes an Other under the file name a Sample would use, so OpenFromBinary<Sample>
            // finds data of another type.
            Assert.True(new Serializer().SaveObjectToBinary(new Other(), _dir, "Sample.bin").Successful);
            // Two crypted forms of Other: with the default setting, and with false passed for the
            // flag.
            Assert.True(CryptoHelper.SerializeToCryptedBytes(new Other(), out var compressed).Successful);
            Assert.True(CryptoHelper.SerializeToCryptedBytes(new Other(), out var plain, false).Successful);

            Assert.Null(_deserializer.OpenFromBinary<Sample>(_dir, out var result));
            Assert.False(result.Successful);
            Assert.Null(_deserializer.OpenFromByteArray<Sample>(File.ReadAllBytes(InDir("Sample.bin")), out result));
            Assert.False(result.Successful);
            Assert.False(CryptoHelper.DeSerializeCryptedBytes<Sample>(compressed, out _).Successful);
            Assert.False(CryptoHelper.DeSerializeCryptedBytes<Sample>(plain, out _, false).Successful);
            // Beyond failing, no reader may build the foreign object at all; any deserialization
            // of Other would raise the counter.
            Assert.Equal(0, Other.Created);
        }

        [Fact]
        public void OpenFromXml_FallsBackToTheEncodingThatReads()
        {
            // UTF-16 without byte order mark or declaration: the first guess (UTF-8) fails.
            File.WriteAllText(InDir("Sample.xml"), $"<Sample><Name>Müller</Name>{SampleBody}</Sample>", new UnicodeEncoding(false, false));

            // The result reports the encoding that finally parsed the file: UTF-16 little-endian,
            // which is Encoding.Unicode.
            AssertSample(_deserializer.OpenFromXml<Sample>(_dir, out var result));
            Assert.Equal(Encoding.Unicode.CodePage, result.UsedEncoding.CodePage);
        }

        [Fact]
        public void DetectEncoding_ReadsDeclaration_OverrideEncodingRewritesAsUnicode()
        {
            var file = Path.Combine(_dir, "enc.xml");
            // Latin-1 bytes with a matching declaration; DetectEncoding is expected to follow the
            // declaration.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?><Sample><Name>Müller</Name></Sample>", Encoding.Latin1);
            Assert.Equal(Encoding.Latin1.CodePage, _deserializer.DetectEncoding(file).CodePage);

            // Rewrites the file as UTF-16 and, with backupFile, keeps the old file as
            // enc.backup.xml.
            Assert.True(_deserializer.OverrideEncoding(file, backupFile: true).Successful);

            Assert.Equal(Encoding.Unicode.CodePage, _deserializer.DetectEncoding(file).CodePage);
            Assert.Contains("<Name>Müller</Name>", File.ReadAllText(file)); // read as Latin-1, not as UTF-8
            // The byte-array overload must reach the same encoding as the file overload.
            Assert.Equal(Encoding.Unicode.CodePage, _deserializer.DetectEncoding(File.ReadAllBytes(file)).CodePage);
            Assert.True(File.Exists(Path.Combine(_dir, "enc.backup.xml")));
        }

        [Fact]
        public void GenericXmlReaders_MapElementsToPropertiesWithMappings()
        {
            // Maps the Title element to the Name property; Count and Items still bind by their own
            // names.
            var options = new GenericDeserializeOptions { PropertyMappings = { ["Name"] = "Title" } };
            var item = $"<Title>Müller</Title>{SampleBody}";

            // The root element's name is arbitrary; only its child elements are mapped.
            AssertSample(Deserializer.OpenObjectFromXmlStringGeneric<Sample>($"<Any>{item}</Any>", out var result, options));
            Assert.True(result.Successful);

            // A comment before the root element must not hide the entries.
            var file = Path.Combine(_dir, "list.xml");
            File.WriteAllText(file, $"<!-- export --><List><Entry>{item}</Entry><Entry>{item}</Entry></List>");
            List<Sample> list;
            // This succeeds only if the helper opens the file for reading and allows shared
            // reading.
            using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read)) // another reader holds the file
                list = Deserializer.OpenListFromXmlGeneric<Sample>(file, out result, options);
            Assert.True(result.Successful);
            // Both entries are read, and the second maps like the first.
            Assert.Equal(2, list.Count);
            AssertSample(list[1]);
        }

        [Theory]
        [InlineData(SettingsFileType.XML)]
        [InlineData(SettingsFileType.Binary)]
        public void AppSettingsHelper_SavesAndLoads(SettingsFileType type)
        {
            // No settings file exists yet, so the first LoadSettings is expected to return
            // DefaultSettings.
            var helper = new AppSettingsHelper<Sample>(_dir, type) { DefaultSettings = new Sample { Name = "default" } };
            Exception failure = null;
            // Captures any save exception; the test ends by requiring that none occurred.
            helper.SaveSettingsFailed = e => failure = e;

            Assert.Equal("default", helper.LoadSettings().Name);
            helper.SaveSettings(NewSample());

            var loaded = false;
            // A second helper on the same folder reads back what the first saved and raises
            // LoadedSettingsSuccess.
            var reader = new AppSettingsHelper<Sample>(_dir, type) { LoadedSettingsSuccess = () => loaded = true };
            AssertSample(reader.LoadSettings());
            Assert.True(loaded);
            Assert.Null(failure);
        }

        [Theory]
        [InlineData(BackupSettingsType.None)]
        [InlineData(BackupSettingsType.Daily)]
        [InlineData(BackupSettingsType.Weekly)]
        [InlineData(BackupSettingsType.EverySave)]
        public void AppSettingsHelper_BacksUpPreviousFileAndKeepsTheNewest(BackupSettingsType type)
        {
            // An old backup; with NumberOfSettingsBackups = 1 it is expected to be removed once a
            // new backup exists.
            var old = Path.Combine(_dir, "Settings-Backup-20000101.bak");
            File.WriteAllText(old, "old");
            // The 2000 write time makes it the oldest file whatever its name.
            File.SetLastWriteTime(old, new DateTime(2000, 1, 1));
            var helper = new AppSettingsHelper<Sample>(_dir, SettingsFileType.XML, backupSettingsType: type) { NumberOfSettingsBackups = 1 };
            // One second back allows for stamps cut to whole seconds.
            var start = DateTime.Now.AddSeconds(-1);

            // Two saves: the second backs up the file the first wrote, so the backup holds
            // "first".
            helper.SaveSettings(new Sample { Name = "first" });
            helper.SaveSettings(new Sample { Name = "second" });

            var backups = Directory.GetFiles(_dir, "*.bak");
            if (type == BackupSettingsType.None)
            {
                // With None, nothing is backed up and the old file is left in place.
                Assert.Equal(new[] { old }, backups);
                return;
            }
            var backup = Assert.Single(backups);
            Assert.Contains("first", File.ReadAllText(backup));
            Assert.Equal(backup, Assert.Single(helper.SettingsBackupFiles).SettingsFullpath);
            // The stamp after the prefix depends on the type: yyyyMMdd for Daily, the year plus a
            // one- or two-digit week for Weekly, and yyyyMMddHHmmss for EverySave.
            var stamp = Path.GetFileNameWithoutExtension(backup).Substring("Settings-Backup-".Length);
            if (type == BackupSettingsType.Daily)
                Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), stamp);
            else if (type == BackupSettingsType.Weekly)
                Assert.Matches($"^{DateTime.Now:yyyy}[0-9]{{1,2}}$", stamp);
            else
                Assert.InRange(DateTime.ParseExact(stamp, "yyyyMMddHHmmss", CultureInfo.InvariantCulture), start, DateTime.Now);
        }

        [Theory]
        [InlineData(SettingsFileType.XML)]
        [InlineData(SettingsFileType.Binary)]
        public void AppSettingsHelper_ExportsAndImports(SettingsFileType type)
        {
            var helper = new AppSettingsHelper<Sample>(_dir, type);
            var events = new List<string>();
            helper.ExportSuccess = () => events.Add("exported");
            helper.ExportFailed = e => events.Add("export failed");
            helper.ImportSuccess = () => events.Add("imported");
            helper.ImportFailed = e => events.Add("import failed");
            var file = Path.Combine(_dir, "export.bak");

            // The export callback sets the target file and returns true to confirm; the import
            // callback returns the same file.
            helper.ExportSettings(NewSample(), p => { p.FileName = file; return true; });
            AssertSample(helper.ImportSettings(p => new ImportSettingsReturnParamters { Success = true, FileName = file }));

            // Each success callback fires once, in this order, and no failure callback fires.
            Assert.Equal(new[] { "exported", "imported" }, events);
        }

        [Fact]
        public void CryptoHelper_RoundTripsObjectsAndBytes()
        {
            Assert.True(CryptoHelper.SerializeToCryptedBytes(NewSample(), out var bytes).Successful);
            Assert.True(CryptoHelper.DeSerializeCryptedBytes<Sample>(bytes, out var fromBytes).Successful);
            AssertSample(fromBytes);

            Assert.True(CryptoHelper.SerializeToCryptedBase64String(NewSample(), out var text).Successful);
            Assert.True(CryptoHelper.DeserializeCryptedBase64String<Sample>(text, out var fromText).Successful);
            AssertSample(fromText);

            // 1000 identical characters compress well, so an output under 100 bytes shows the data
            // was compressed before encryption.
            var plain = Encoding.UTF8.GetBytes(new string('x', 1000));
            Assert.True(CryptoHelper.EncryptBytes(plain, out var crypted).Successful);
            Assert.True(crypted.Length < 100); // compressed, then encrypted
            Assert.True(CryptoHelper.DecryptCryptedBytes(crypted, out var decrypted).Successful);
            Assert.Equal(plain, decrypted);
        }

        [Fact]
        public void HashingHelper_HashesFileFolderAndString()
        {
            var file = Path.Combine(_dir, "A.txt");
            File.WriteAllText(file, "abc");
            var empty = Directory.CreateDirectory(Path.Combine(_root, "empty")).FullName;

            // The same content hashed from a file and from a string: the file hash comes out as
            // lowercase hex, the string hash as uppercase.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", HashingHelper.CalculateMD5(file));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", "abc".CalculateMD5FromString());
            // Folder: relative path (lower case) and content of each file.
            Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("a.txtabc"))).ToLower(), HashingHelper.CalculateMD5ForFolder(_dir));
            // An empty folder must still yield a hash, not null or an exception.
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", HashingHelper.CalculateMD5ForFolder(empty));
            // A trailing separator must not change the hash, so relative paths are cut the same
            // way either way.
            Assert.Equal(HashingHelper.CalculateMD5ForFolder(_dir), HashingHelper.CalculateMD5ForFolder(_dir + Path.DirectorySeparatorChar));
        }

        [Fact]
        public void DatasetSerializer_RoundTripsDataSetAndDataTable()
        {
            var table = new DataTable("Files");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Size", typeof(long));
            table.Rows.Add("a.txt", 3L);
            var set = new DataSet("Release");
            set.Tables.Add(table);

            // The round trip keeps the column type long, so the boxed value equals 3L.
            Assert.Equal(3L, set.SerializeToBinaryByteArray().DeserializeToDataSet().Tables["Files"].Rows[0]["Size"]);
            var tableBack = table.SerializeToBinaryByteArray().DeserializeToDataTable();
            Assert.Equal("a.txt", tableBack.Rows[0]["Name"]);
            Assert.Equal(typeof(long), tableBack.Columns["Size"].DataType);
        }

        [Fact]
        public void MissingFilesAndFolders_AreReportedNotThrown()
        {
            var fallback = NewSample();
            // A missing file with saveDefaultObject returns the passed object itself and reports
            // success with FileDoesNotExist.
            Assert.Same(fallback, _deserializer.OpenFromXml(_dir, out var result, fallback, "missing.xml", saveDefaultObject: true));
            Assert.True(result.Successful && result.FileDoesNotExist);
            AssertSample(_deserializer.OpenFromXml<Sample>(_dir, "missing.xml", out _)); // the default was saved

            // A missing file gives null instead of throwing.
            Assert.Null(HashingHelper.CalculateMD5(Path.Combine(_dir, "none.txt")));
            Assert.False(_deserializer.OverrideEncoding(Path.Combine(_dir, "none.xml")).Successful);

            var helper = new AppSettingsHelper<Sample>(_dir, SettingsFileType.XML);
            var events = new List<string>();
            helper.ExportSuccess = () => events.Add("exported");
            helper.ExportFailed = e => events.Add("export failed");
            // The target lies in folders that do not exist; the export reports this through
            // ExportFailed instead of throwing.
            helper.ExportSettings(NewSample(), p => { p.FileName = Path.Combine(_dir, "none", "deeper", "export.bak"); return true; });
            Assert.Equal(new[] { "export failed" }, events);
        }
    }
}
