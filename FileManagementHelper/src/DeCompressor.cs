/*
 * Extracts zip archives with DotNetZip, either the whole archive or part of it, with optional
 * progress callbacks. DecompressFile checks the path and routes by extension: only .zip is
 * extracted, a few other archive formats get an unsupported message, and anything else is refused.
 * DecompressZip opens the archive, sets the password and overwrite mode, and attaches
 * ExtractProgress handlers before extraction starts. It then extracts everything or only the
 * entries chosen by the selector settings. Argument and missing-file errors are thrown, and
 * exceptions raised during extraction are not caught here.
 */
namespace FileManagementHelper
{
    using Ionic.Zip;
    using Model;
    using System;
    using System.IO;
    using System.Linq;
    using Helper;

    /// <summary>
    /// Class DeCompressor.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">zipfilePath</exception>
    /// <exception cref="System.IO.FileNotFoundException">Zipfile not found - zipfilePath</exception>
    public static class DeCompressor
    {
        /// <summary>
        /// Decompresses the file.
        /// </summary>
        /// <param name="zipfilePath">The zipfile path.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="compressorSettings">The compressor settings.</param>
        /// <returns>if decompression was succesful no error will be returned</returns>
        /// <exception cref="System.ArgumentNullException">zipfilePath</exception>
        /// <exception cref="System.IO.FileNotFoundException">Zipfile not found - zipfilePath</exception>
        public static OperationResult DecompressFile(string zipfilePath, string destinationPath, DeCompressorSettings compressorSettings)
        {
            // Only a null path throws this; an empty path fails the existence check below instead.
            if (zipfilePath == null) throw new ArgumentNullException(nameof(zipfilePath));

            if (!File.Exists(zipfilePath))
            {
                throw new FileNotFoundException("Zipfile not found", zipfilePath);
            }

            // The comparison is exact and case-sensitive, so a file named a.ZIP falls through to
            // the "File not supported" result.
            var extension = Path.GetExtension(zipfilePath);
            if (extension == ".zip") // ZIP Format
            {
                DecompressZip(zipfilePath, destinationPath, compressorSettings);
                return new OperationResult();
            }
            // These listed formats get a clearer message, but the outcome is a failed result just
            // as for any other extension.
            if (extension.EqualsAny(".7zip", ".7z", ".rar", ".tar.GZip", ".GZip", ".LZip"))
            {
                return new OperationResult(false, $"Extension {extension} is not supported yet!");
            }
            return new OperationResult(false, "File not supported");
        }

        /// <summary>
        /// Decompresses the zip.
        /// </summary>
        /// <param name="zipfilePath">The zipfile path.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="compressorSettings">The compressor settings.</param>
        private static void DecompressZip(string zipfilePath, string destinationPath, DeCompressorSettings compressorSettings)
        {
            using (ZipFile zipFile = new ZipFile(zipfilePath))
            {
                // This method needs non-null settings, and the password is set before any
                // extraction so that encrypted entries can be read.
                zipFile.Password = compressorSettings.ArchivePassword;

                // Without overwrite, files that already exist at the destination are left as they
                // are.
                var existingFileAction = compressorSettings.OverwriteOnExtract
                    ? ExtractExistingFileAction.OverwriteSilently
                    : ExtractExistingFileAction.DoNotOverwrite;

                // Handlers are attached before ExtractAll or ExtractSelectedEntries, since those
                // calls raise the events.
                if (compressorSettings?.OnByteWritten != null ||
                    compressorSettings?.OnPercentCompleted != null)
                {
                    AddExtractionEvents(zipFile, compressorSettings);
                }

                // Without a selector, the whole archive is extracted into destinationPath.
                var archiveSelector = compressorSettings.ArchiveContentSelectorSettings;
                if (archiveSelector == null)
                {
                    zipFile.ExtractAll(destinationPath, existingFileAction);
                    return;
                }

                // A blank mask selects every entry.
                string searchMask = string.IsNullOrWhiteSpace(archiveSelector.SearchMask) ? "*.*" : archiveSelector.SearchMask;

                // Relative mode renames entries in memory, so the contents of PathInArchive land
                // directly in destinationPath without that folder prefix.
                if (archiveSelector.ExtractRelative)
                {
                    // Renaming must happen before selection, because ExtractSelectedEntries
                    // matches on the new names; no folder filter is passed, since everything
                    // outside the folder has already been removed.
                    SelectAndMakeEntriesRelative(zipFile, archiveSelector);
                    zipFile.ExtractSelectedEntries(searchMask, null, destinationPath, existingFileAction);
                }
                else
                {
                    // Here entries keep their full archive paths; PathInArchive limits the
                    // selection to that folder, and PathInDestination, when set, replaces
                    // destinationPath.
                    zipFile.ExtractSelectedEntries(searchMask, archiveSelector.PathInArchive, archiveSelector.PathInDestination ?? destinationPath, existingFileAction);
                }
            }
        }

        /// <summary>
        /// Adds the extraction events.
        /// </summary>
        /// <param name="zipFile">The zip file.</param>
        /// <param name="compressorSettings">The compressor settings.</param>
        private static void AddExtractionEvents(ZipFile zipFile, DeCompressorSettings compressorSettings)
        {
            // Closure state shared by the two ExtractProgress handlers, with the same meaning as
            // in the compressor's save events.
            var percent = 0;
            long curentByte = 0;
            int currentEntry = 1;
            int totalEntries = 0;
            long totalFileSize = 0;

            if (compressorSettings.OnPercentCompleted != null ||
                compressorSettings.OnByteWritten != null)
            {
                // The total is the sum of uncompressed sizes of all entries, taken before any
                // selector renames or removes entries.
                totalFileSize += zipFile.Entries.Sum(x => x.UncompressedSize);
            }

            if (compressorSettings.OnPercentCompleted != null)
            {
                var writtenBytes = 0L;
                // writtenBytes adds each finished entry's uncompressed size, and BytesTransferred
                // supplies the position within the current entry.
                zipFile.ExtractProgress += (sender, args) =>
                {
                    if (args.EntriesExtracted != 0)
                    {
                        currentEntry = args.EntriesExtracted;
                    }

                    if (args.EntriesTotal != 0)
                    {
                        totalEntries = args.EntriesTotal;
                    }

                    if (args.EventType == ZipProgressEventType.Extracting_AfterExtractEntry)
                    {
                        writtenBytes += args.CurrentEntry.UncompressedSize;
                    }

                    if (args.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
                    {
                        var totalBytesWritten = writtenBytes + args.BytesTransferred;
                        // Example: 50 MB extracted of 400 MB gives 5000 / 400 = 12 percent,
                        // truncated by integer division.
                        var proz = (int)((totalBytesWritten * 100) / totalFileSize);

                        // Only a rise above the last reported percent triggers the callback.
                        if (proz > percent)
                        {
                            compressorSettings.OnPercentCompleted.Invoke(new Progress()
                            {
                                Percent = proz,
                                TotalEntries = totalEntries,
                                CurrentEntry = currentEntry,
                                Message = $"Decompressing {proz}% ({(totalBytesWritten / 1024 / 1024)}MB/{(totalFileSize / 1024 / 1024)}MB)",
                                ByteTotal = totalFileSize, 
                                CurrentByte = totalBytesWritten
                            });
                            percent =  proz;
                        }
                    }
                };
            }

            if (compressorSettings.OnByteWritten != null)
            {
                var writtenBytes = 0L;
                zipFile.ExtractProgress += (sender, args) =>
                {
                    if (args.EventType == ZipProgressEventType.Extracting_AfterExtractEntry)
                    {
                        writtenBytes += args.CurrentEntry.UncompressedSize;
                    }

                    if (args.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
                    {
                        if (args.EntriesExtracted != 0)
                        {
                            currentEntry = args.EntriesExtracted;
                        }

                        if (args.EntriesTotal != 0)
                        {
                            totalEntries = args.EntriesTotal;
                        }

                        var totalBytesWritten = writtenBytes + args.BytesTransferred;
                        var proz = (int)((totalBytesWritten * 100) / totalFileSize);

                        // The default step here is 10 MiB (10,485,760 bytes), ten times the
                        // compressor's default.
                        var onByteWrittenExecutionBytes = compressorSettings.OnByteWrittenExecutionBytes ?? 1024 * 1024 * 10;
                        // Reports are spaced at least one step from the previous report's
                        // position, not at fixed multiples of the step.
                        if (totalBytesWritten > (curentByte + onByteWrittenExecutionBytes))
                        {
                            compressorSettings.OnByteWritten.Invoke(
                                new Progress()
                                {
                                    Percent = proz,
                                    TotalEntries = totalEntries,
                                    CurrentEntry = currentEntry,
                                    Message = $"Decompressing {proz}% ({(totalBytesWritten / 1024 / 1024)}MB/{(totalFileSize / 1024 / 1024)}MB)",
                                    ByteTotal = totalFileSize, 
                                    CurrentByte = totalBytesWritten
                                });
                            curentByte = totalBytesWritten;
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Sets the extract relative.
        /// </summary>
        /// <param name="zipFile">The zip file.</param>
        /// <param name="selectorSettings">The selector settings.</param>
        private static void SelectAndMakeEntriesRelative(ZipFile zipFile, ArchiveContentSelectorSettings selectorSettings)
        {
            // The loop walks a ToList copy, and removal waits until after it, so the entry
            // collection is not changed during enumeration.
            var entriesToRemove = new System.Collections.Generic.List<ZipEntry>();
            // Backslashes become forward slashes to match zip entry names, so a prefix such as
            // docs\img\ becomes docs/img/.
            var directoryPathInArchive = selectorSettings?.PathInArchive?.AddTrailingSlashes().Replace("\\", "/");

            // Without a PathInArchive, nothing is renamed or removed, and the caller then selects
            // by mask from the full archive.
            if (directoryPathInArchive == null)
            {
                return;
            }

            foreach (var file in zipFile.Entries.ToList())
            {
                // An entry is kept only if it lies under the folder; the folder's own entry is
                // excluded because stripping the prefix would leave it with an empty name.
                if (file.FileName?.StartsWith(directoryPathInArchive) == true && file.FileName != directoryPathInArchive)
                {
                    // The prefix is stripped once: for example, docs/img/a.png becomes a.png and
                    // docs/img/sub/b.png becomes sub/b.png.
                    file.FileName = file.FileName?.ReplaceFirst(directoryPathInArchive, string.Empty);
                    continue;
                }

                entriesToRemove.Add(file);
            }

            // Removing the other entries means the later extraction writes only the folder's
            // contents; the archive file on disk stays unchanged, since nothing here saves it.
            zipFile.RemoveEntries(entriesToRemove);
        }
    }
}
