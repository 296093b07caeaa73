/*
 * Builds a zip archive with the DotNetZip library from a mix of disk files, byte arrays, strings
 * and directories. CompressToZipfile creates the ZipFile, applies the settings, runs the
 * OnCreatingZipfile hook and adds the entries. If a progress callback is set, it then hooks
 * SaveProgress handlers, and a single Save call writes the archive. The handlers are attached
 * after the entries are added, because their byte total is summed from the entries present at that
 * moment. Any exception from these steps is caught and handed back in an OperationResult instead
 * of being thrown.
 */
namespace FileManagementHelper
{
    using Ionic.Zip;
    using Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Helper;
    using File = System.IO.File;

    /// <summary>
    /// Class Compressor.
    /// </summary>
    public static class Compressor
    {
        /// <summary>
        /// Compresses to zipfile.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filesToCompress">The list of files to compress.</param>
        /// <param name="ZipfilePath">The zipfile path.</param>
        /// <param name="compressorSettings">The compressor settings.</param>
        /// <returns>if compress was successful no error message will be returned.</returns>
        public static OperationResult CompressToZipfile<T>(IEnumerable<T> filesToCompress, string ZipfilePath, CompressorSettings compressorSettings)
            where T : IFileToCompress
        {
            // Every failure ends in the catch below, including the exceptions AddFilesToZipfile
            // throws for missing files or names, so callers read errors from the returned result
            // rather than catching them.
            try
            {
                // The using block disposes the ZipFile after Save, whether or not saving
                // succeeded.
                using (var zipFile = new Ionic.Zip.ZipFile())
                {

                    // Null settings are allowed: the archive then keeps the library defaults and
                    // gets no password, no comment, no hook call and no progress callbacks.
                    if (compressorSettings != null)
                    {
                        ApplySettingsToZipfile(zipFile, compressorSettings);

                        // The hook runs after the settings are applied but before any entry is
                        // added, so it sees an empty archive that already has the chosen level,
                        // password and comment, and it may change them further.
                        compressorSettings.OnCreatingZipfile?.Invoke(zipFile);
                    }

                    // The generic sequence is copied into a list of the interface type so the
                    // helper can switch on each concrete element type; a null sequence throws here
                    // and comes back as a failed result.
                    AddFilesToZipfile(zipFile, new List<IFileToCompress>(filesToCompress.Cast<IFileToCompress>()));

                    // Events are attached only after the entries exist, because
                    // AddCompressionEvents sums the sizes of the files already added.
                    if (compressorSettings?.OnByteWritten != null || compressorSettings?.OnPercentCompleted != null)
                    {
                        AddCompressionEvents(zipFile, compressorSettings);
                    }

                    // Nothing is written to disk until this call, and the progress handlers fire
                    // during it.
                    zipFile.Save(ZipfilePath);
                }
                
                return new OperationResult(null, null);
            }
            catch (Exception exception)
            {
                // The exception is wrapped, so the caller always gets a result object back.
                return new OperationResult(exception);
            }
        }

        /// <summary>
        /// Adds compression events.
        /// </summary>
        /// <param name="zipFile">The zip file.</param>
        /// <param name="compressorSettings">The compressor settings.</param>
        private static void AddCompressionEvents(ZipFile zipFile, CompressorSettings compressorSettings)
        {
            // Closure state shared by both handlers below: percent is the last reported percent,
            // curentByte is the byte position of the last OnByteWritten call, and currentEntry and
            // totalEntries hold the latest nonzero counts from the library.
            var percent = 0;
            long curentByte = 0;
            int currentEntry = 1;
            int totalEntries = 0;
            long totalFileSize = 0;

            if (compressorSettings.OnPercentCompleted != null ||
                compressorSettings.OnByteWritten != null)
            {
                // LocalFileName is read by reflection, and entries made from byte arrays or
                // strings yield no existing disk path, so only entries backed by an existing file
                // count toward the total.
                var localFileName = ReflectionHelper.GetPropertyInfo(typeof(ZipEntry), "LocalFileName");
                foreach (var entry in zipFile.Entries)
                {
                    var filename = ReflectionHelper.GetPropertyValue(entry, localFileName) as string;
                    if (filename != null && File.Exists(filename))
                    {
                        var fileInfo = new FileInfo(filename);
                        totalFileSize += fileInfo.Length;
                    }
                }

                // A zero total, for example when the archive holds only string or byte-array
                // entries, is raised to 1 so the percent divisions never divide by zero; the
                // percent can then go past 100.
                if (totalFileSize == 0)
                {
                    totalFileSize = 1;
                }
            }

            if (compressorSettings.OnPercentCompleted != null)
            {
                var writtenBytes = 0L;
                // Percent handler: writtenBytes holds the uncompressed size of every finished
                // entry, and BytesTransferred adds the position within the current entry.
                zipFile.SaveProgress += (sender, args) =>
                {
                    // Counts that the library reports as zero on some event types are ignored, so
                    // the last known value is kept.
                    if (args.EntriesSaved != 0)
                    {
                        currentEntry = args.EntriesSaved;
                    }

                    if (args.EntriesTotal != 0)
                    {
                        totalEntries = args.EntriesTotal;
                    }

                    if (args.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                    {
                        writtenBytes += args.CurrentEntry.UncompressedSize;
                    }

                    if (args.EventType == ZipProgressEventType.Saving_EntryBytesRead)
                    {
                        var totalBytesWritten = writtenBytes + args.BytesTransferred;
                        // Integer math truncates: 3 MB written of a 7 MB total gives 300 / 7 = 42
                        // percent.
                        var proz = (int)((totalBytesWritten * 100) / totalFileSize);

                        // Only a rise in whole percent triggers a callback, so each percent value
                        // is reported at most once.
                        if (proz > percent)
                        {
                            // The message divides by 1024 twice with integer math, so it shows
                            // whole megabytes rounded down.
                            compressorSettings.OnPercentCompleted.Invoke(new Progress()
                            {
                                Percent = proz,
                                TotalEntries = totalEntries,
                                CurrentEntry = currentEntry,
                                Message = $"Compressing {proz}% ({(totalBytesWritten / 1024 / 1024)}MB/{(totalFileSize / 1024 / 1024)}MB)",
                                ByteTotal = totalFileSize, 
                                CurrentByte = totalBytesWritten
                            });
                            percent = proz;
                        }
                    }
                };
            }

            if (compressorSettings.OnByteWritten != null)
            {
                var writtenBytes = 0L;
                // The byte handler keeps its own writtenBytes, separate from the percent
                // handler's, but shares curentByte, currentEntry and totalEntries with it.
                zipFile.SaveProgress += (sender, args) =>
                {
                    if (args.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                    {
                        writtenBytes += args.CurrentEntry.UncompressedSize;
                    }

                    if (args.EventType == ZipProgressEventType.Saving_EntryBytesRead)
                    {
                        if (args.EntriesSaved != 0)
                        {
                            currentEntry = args.EntriesSaved;
                        }

                        if (args.EntriesTotal != 0)
                        {
                            totalEntries = args.EntriesTotal;
                        }

                        var totalBytesWritten = writtenBytes + args.BytesTransferred;
                        var proz = (int)((totalBytesWritten * 100) / totalFileSize);

                        // Without a configured step, the callback fires about every 1 MiB
                        // (1,048,576 bytes).
                        var onByteWrittenExecutionBytes = compressorSettings.OnByteWrittenExecutionBytes ?? 1024 * 1024;
                        // The callback fires only once the position passes the last reported
                        // position by more than the step; with the default step, a run of 1 MiB or
                        // less produces no report.
                        if (totalBytesWritten > (curentByte + onByteWrittenExecutionBytes))
                        {
                            compressorSettings.OnByteWritten.Invoke(
                                new Progress()
                                {
                                    Percent = proz,
                                    TotalEntries = totalEntries,
                                    CurrentEntry = currentEntry,
                                    Message = $"Compressing {proz}% ({(totalBytesWritten / 1024 / 1024)}MB/{(totalFileSize / 1024 / 1024)}MB)",
                                    ByteTotal = totalFileSize, 
                                    CurrentByte = totalBytesWritten
                                });
                            // The mark moves to the reported position, not to a multiple of the
                            // step, so the next report waits a full step from here.
                            curentByte = totalBytesWritten;
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Applies the settings to zipfile.
        /// </summary>
        /// <param name="zipFile">The zip file.</param>
        /// <param name="compressorSettings">The compressor settings.</param>
        private static void ApplySettingsToZipfile(ZipFile zipFile, CompressorSettings compressorSettings)
        {
            // Without a level, the library default stays in place.
            if (compressorSettings.CompressionLevel.HasValue)
            {
                // GoodCompression and Ultra map to the same library level, BestCompression, and a
                // value outside these five cases leaves the default.
                switch (compressorSettings.CompressionLevel)
                {
                    case CompressionLevel.None:
                        zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                        break;
                    case CompressionLevel.GoodSpeed:
                        zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
                        break;
                    case CompressionLevel.Normal:
                        zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.Default;
                        break;
                    case CompressionLevel.GoodCompression:
                        zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                        break;
                    case CompressionLevel.Ultra:
                        zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                        break;
                }
            }

            // A blank or whitespace-only password leaves the archive unencrypted; DotNetZip
            // applies the archive Password and Encryption to entries added after they are set,
            // which is why this runs before AddFilesToZipfile.
            if (!string.IsNullOrWhiteSpace(compressorSettings.ArchivePassword))
            {
                zipFile.Password = compressorSettings.ArchivePassword;
                zipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
            }

            // The comment is copied as given, null included.
            zipFile.Comment = compressorSettings.Comment;
        }

        /// <summary>
        /// Adds the files to zipfile.
        /// </summary>
        /// <param name="zipFile">The zip file.</param>
        /// <param name="filesToCompress">The files to compress.</param>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        /// <exception cref="System.Exception">
        /// Bytearray file has no filename
        /// or
        /// String file has no filename
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"></exception>
        private static void AddFilesToZipfile(ZipFile zipFile, List<IFileToCompress> filesToCompress)
        {
            // Elements are added in list order, and the first invalid element throws, which stops
            // the whole operation before anything is saved.
            foreach (var fileToCompress in filesToCompress)
            {
                // Matching is by concrete type, so an element of any other type that implements
                // IFileToCompress is skipped without error.
                switch (fileToCompress)
                {
                    case FileToCompress file:
                        // The check runs up front so that a missing file fails with its path here
                        // rather than later during Save.
                        if (!File.Exists(file.FilePath))
                        {
                            throw new FileNotFoundException($"File ({file.FilePath}) not found!", file.FilePath);
                        }

                        // An empty directory-in-archive puts the file at the archive root under
                        // its own name.
                        zipFile.AddFile(file.FilePath,
                            !string.IsNullOrWhiteSpace(file.PathInArchive) ? file.PathInArchive : ""); break;

                    case ByteArrayToCompress file:
                        // Byte-array and string entries need a name in the archive because there
                        // is no file path to take one from.
                        if (string.IsNullOrWhiteSpace(file.PathInArchive))
                        {
                            throw new Exception("Bytearray file has no filename");
                        }

                        zipFile.AddEntry(file.PathInArchive, file.FileContent);
                        break;

                    case StringToCompress file:
                        if (string.IsNullOrWhiteSpace(file.PathInArchive))
                        {
                            throw new Exception("String file has no filename");
                        }

                        zipFile.AddEntry(file.PathInArchive, file.StringFileContent);
                        break;

                    case DirectoryToCompress directory:
                        // Only a blank path is rejected here; a path that is set but does not
                        // exist is left to AddDirectory to handle.
                        if (string.IsNullOrWhiteSpace(directory.DirectoryPath))
                        {
                            throw new DirectoryNotFoundException($"Directory {directory.DirectoryPath} could not be found");
                        }

                        // DotNetZip adds the directory's contents recursively, under PathInArchive
                        // or at the root when none is given.
                        zipFile.AddDirectory(directory.DirectoryPath,
                            !string.IsNullOrWhiteSpace(directory.PathInArchive) ? directory.PathInArchive : "");
                        break;
                }
            }
        }
    }
}
