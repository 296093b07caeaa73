/*
 * Copies or moves single files and whole directory trees, reporting progress through the callbacks
 * in CopyFileSettings. CopyMoveFiles validates the element list and can check write access first.
 * A lone file is copied with its per-file progress passed straight through; otherwise every
 * element is walked and each file's progress is wrapped into an overall percent across all
 * elements. Every byte goes through CopyFile, which streams in 1 MiB blocks, honours the overwrite
 * flag, creates missing folders and deletes the source after a move. CopyMoveFiles catches
 * exceptions and returns them as a failed OperationResult.
 */
namespace FileManagementHelper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Helper;
    using Model;
    using Directory = System.IO.Directory;

    /// <summary>
    /// Class Copier.
    /// </summary>
    public static class Copier
    {
        /// <summary>
        /// Copies the move files.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filesToProgress">The files to progress.</param>
        /// <param name="copyFileSettings">The copy file settings.</param>
        /// <returns>OperationResult.</returns>
        public static OperationResult CopyMoveFiles<T>(IEnumerable<T> filesToProgress, CopyFileSettings copyFileSettings = null) where T : ICopyElement
        {
            // Without a destination path, every file element must carry its own Destination; a
            // FileToCopy without one reaches Path.Combine with a null path, which throws and ends
            // as a failed result.
            return CopyMoveFiles(filesToProgress, null, copyFileSettings);
        }
        /// <summary>
        /// Copies the move files.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filesToProgress">The files to progress.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="copyFileSettings">The copy file settings.</param>
        /// <returns>OperationResult.</returns>
        public static OperationResult CopyMoveFiles<T>(IEnumerable<T> filesToProgress, string destinationPath, CopyFileSettings copyFileSettings = null) where T : ICopyElement
        {
            // Exceptions from any step come back as a failed result instead of being thrown,
            // including CopyFile refusing to overwrite and Path.Combine getting a null
            // destination.
            try
            {
                // The list is built once so that Count, First and the Sum calls below do not
                // enumerate the caller's sequence again.
                var copyElements = filesToProgress?.Cast<ICopyElement>().ToList();
                // A null or empty input is reported as a failure, not thrown as an exception.
                if (copyElements == null || !copyElements.Any())
                {
                    return new OperationResult(false, "No elements to copy!");
                }

                // The write-access check runs only when overwriting is on and the check is
                // requested; if it fails, its result is returned before anything is copied.
                if (copyFileSettings != null &&
                    copyFileSettings.Overwrite &&
                    copyFileSettings.CheckWriteAccess)
                {
                    var result = FileAccessCheck.AllFilesWritable(copyElements);
                    if (result.Successful == false)
                    {
                        return result;
                    }
                }

                // Fast path: a single file gets the raw per-file Progress from CopyFile, without
                // overall totals or element counts.
                if (copyElements.Count() == 1 && copyElements.First() is FileToCopy file)
                {
                    // A blank Destination keeps the file's name inside destinationPath: for
                    // example, C:\a\b.txt copied to D:\out becomes D:\out\b.txt.
                    CopyFile(file.SourcePath, string.IsNullOrWhiteSpace(file.Destination) ? Path.Combine(destinationPath, Path.GetFileName(file.SourcePath)) : file.Destination, copyFileSettings?.RemoveSource ?? false, copyFileSettings?.Overwrite ?? false, progress =>
                    {
                        copyFileSettings?.OnPercentCompleted?.Invoke(progress);
                    }, progress =>
                    {
                        copyFileSettings?.OnByteWritten?.Invoke(progress);
                    });
                    return new OperationResult();
                }

                // The overall totals come from each element's own Size and ElementCount, so the
                // overall percent is only as accurate as those values.
                var overallTotaBytes = copyElements.Sum(x => x.Size);
                var overallElements = copyElements.Sum(x => x.ElementCount);
                // currentByte holds the bytes of all finished files, and the per-file callbacks
                // add the position within the current file on top of it.
                long currentByte = 0;
                var currentPercent = 0;
                var currentElement = 1;
                // Multiple Elements and files
                foreach (var copyElement in copyElements)
                {
                    if (copyElement is FileToCopy currentFileToCopy)
                    {
                        CopyFile(
                            currentFileToCopy.SourcePath,
                            string.IsNullOrWhiteSpace(currentFileToCopy.Destination)
                                ? Path.Combine(destinationPath, Path.GetFileName(currentFileToCopy.SourcePath))
                                : currentFileToCopy.Destination,
                            copyFileSettings?.RemoveSource ?? false,
                            copyFileSettings?.Overwrite ?? false,
                            progress =>
                            {
                                // Example: 40 MB finished plus 10 MB into the current file, over a
                                // 200 MB total, gives round(5000 / 200) = 25 percent.
                                double currentCopyedByte = currentByte + progress.CurrentByte;
                                var proz = Convert.ToInt32(Math.Round((currentCopyedByte * 100) / overallTotaBytes, 0));
                                // Only a rise in the rounded overall percent reaches the callback.
                                if (proz > currentPercent)
                                {
                                    copyFileSettings?.OnPercentCompleted?.Invoke(new Progress()
                                    {
                                        ByteTotal = overallTotaBytes,
                                        CurrentByte = currentCopyedByte,
                                        CurrentEntry = currentElement,
                                        Percent = proz,
                                        TotalEntries = overallElements,
                                        SingleElementProgress = progress,
                                        Message = (copyFileSettings?.RemoveSource ?? false ? "Moving" : "Copying") + $" {Path.GetFileName(currentFileToCopy.SourcePath)} overall " +
                                                  $"{proz}% ({Math.Round((decimal)(currentCopyedByte / 1024 / 1024), 2)}MB/{Math.Round((decimal)overallTotaBytes / 1024 / 1024, 2)}MB)"
                                    }
                                        );
                                    currentPercent = proz;
                                }
                            }, progress =>
                            {
                                // The byte callback gets the per-file Progress unchanged, without
                                // overall totals.
                                copyFileSettings?.OnByteWritten?.Invoke(progress);
                            });
                        // Size was taken when the element was made, so a moved source need not
                        // exist any more at this point.
                        currentByte += currentFileToCopy.Size;
                        // currentElement goes up by one for each single file and for each file
                        // inside a directory.
                        currentElement++;
                    }
                    if (copyElement is DirectoryToCopy currentDirectoryToCopy)
                    {
                        // The whole subfolder tree is recreated first, so empty folders also
                        // appear at the destination.
                        var sourceSubDirectories = Directory.GetDirectories(currentDirectoryToCopy.SourceDirectory, "*.*", SearchOption.AllDirectories);
                        foreach (var subDirectory in sourceSubDirectories)
                        {
                            // Subdirectories are placed like the files below: under the element's
                            // own Destination when one is set, else under destinationPath.
                            Directory.CreateDirectory(subDirectory.Replace(currentDirectoryToCopy.SourceDirectory.AddTrailingSlashes(), (string.IsNullOrWhiteSpace(currentDirectoryToCopy.Destination) ? destinationPath : currentDirectoryToCopy.Destination).AddTrailingSlashes()));
                        }

                        // Files are found recursively, and each destination path is made by
                        // swapping the source folder prefix for the target root: for example,
                        // C:\src\sub\a.txt copied from C:\src to D:\dst becomes D:\dst\sub\a.txt.
                        string[] sFiles = Directory.GetFiles(currentDirectoryToCopy.SourceDirectory, "*.*", SearchOption.AllDirectories);
                        foreach (var sourceFile in sFiles)
                        {
                            string destFile = sourceFile.Replace(currentDirectoryToCopy.SourceDirectory.AddTrailingSlashes(), (string.IsNullOrWhiteSpace(currentDirectoryToCopy.Destination) ? destinationPath : currentDirectoryToCopy.Destination)?.AddTrailingSlashes());

                            CopyFile(
                                sourceFile,
                                destFile,
                                copyFileSettings?.RemoveSource ?? false,
                                copyFileSettings?.Overwrite ?? false,
                                progress =>
                                {
                                    // Same overall formula as for single files; currentByte holds
                                    // the bytes of every file completed so far, across all
                                    // elements.
                                    double currentCopyedByte = currentByte + progress.CurrentByte;
                                    var proz = Convert.ToInt32(Math.Round((currentCopyedByte * 100) / overallTotaBytes, 0));
                                    if (proz > currentPercent)
                                    {
                                        copyFileSettings?.OnPercentCompleted?.Invoke(new Progress()
                                        {
                                            ByteTotal = overallTotaBytes,
                                            CurrentByte = currentCopyedByte,
                                            CurrentEntry = currentElement,
                                            Percent = proz,
                                            TotalEntries = overallElements,
                                            SingleElementProgress = progress,
                                            Message = (copyFileSettings?.RemoveSource ?? false ? "Moving" : "Copying") + $" {Path.GetFileName(sourceFile)} " +
                                                      $"overall {proz}% ({Math.Round((decimal)(currentCopyedByte / 1024 / 1024), 2)}MB/{Math.Round((decimal)overallTotaBytes / 1024 / 1024, 2)}MB)"
                                        }
                                        );
                                        currentPercent = proz;
                                    }

                                    currentPercent = proz;
                                }, progress =>
                            {
                                copyFileSettings?.OnByteWritten?.Invoke(progress);
                            });
                            // The finished file's length is read from the destination, which still
                            // exists after a move, unlike the source.
                            currentByte += new FileInfo(destFile).Length;
                            currentElement++;
                        }
                        // During a move, CopyFile has already deleted each source file, and this
                        // recursive delete then removes the source folder along with its emptied
                        // subfolders.
                        if (copyFileSettings?.RemoveSource == true) Directory.Delete(currentDirectoryToCopy.SourceDirectory, true);
                    }
                }

                return new OperationResult();
            }
            catch (Exception exception)
            {
                return new OperationResult(exception);
            }
        }

        /// <summary>
        /// Copies the file.
        /// </summary>
        /// <param name="SourceFilePath">The source file path.</param>
        /// <param name="destFilePath">The dest file path.</param>
        /// <param name="moveFile">if set to <c>true</c> [move file].</param>
        /// <param name="overWrite">if set to <c>true</c> [over write].</param>
        /// <param name="percentCompleted">The percent completed.</param>
        /// <param name="bytesWritten">The bytes written.</param>
        /// <exception cref="System.Exception">Destination file {destFilePath} already exist and overwrite is deactivated</exception>
        private static void CopyFile(string SourceFilePath, string destFilePath, bool moveFile, bool overWrite, Action<Progress> percentCompleted, Action<Progress> bytesWritten)
        {
            // One 1 MiB buffer is reused for every block.
            byte[] buffer = new byte[1024 * 1024];
            bool cancelFlag = false;
            var roundCount = 0;

            // An existing destination is deleted only when overwriting is allowed; otherwise the
            // copy stops with an exception before the source is opened.
            if (File.Exists(destFilePath))
            {
                if (overWrite)
                {
                    File.Delete(destFilePath);
                }
                else
                {
                    throw new Exception($"Destination file {destFilePath} already exist and overwrite is deactivated");
                }
            }

            // Missing parent folders are created, so a destination inside a new folder works.
            var destDir = Path.GetDirectoryName(destFilePath);
            if (destDir != null && !Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            using (FileStream source = new FileStream(SourceFilePath, FileMode.Open, FileAccess.Read))
            {
                long fileLength = source.Length;
                // CreateNew fails if the file appeared after the check above, so an existing file
                // is never silently truncated here.
                using (FileStream dest = new FileStream(destFilePath, FileMode.CreateNew, FileAccess.Write))
                {
                    long totalBytes = 0;
                    int currentBlockSize = 0;

                    // Read returns 0 at the end of the stream, which ends the loop, so an empty
                    // source writes an empty file and raises no callbacks.
                    while ((currentBlockSize = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        totalBytes += currentBlockSize;
                        // Example: after the third 1 MiB block of a 10 MiB file, 300 / 10 = 30
                        // percent; Convert.ToInt32 rounds to the nearest whole number.
                        double percentage = (totalBytes * 100.0) / fileLength;
                        var prozRounded = Convert.ToInt32(percentage);

                        // The block is written to the destination stream before the callbacks run,
                        // so a reported position has already been written.
                        dest.Write(buffer, 0, currentBlockSize);
                        cancelFlag = false;
                        var progress = new Progress
                        {
                            CurrentByte = totalBytes,
                            ByteTotal = fileLength,
                            Percent = prozRounded,
                            Message = (moveFile ? "Moving" : "Copying") + $" {Path.GetFileName(SourceFilePath)} {prozRounded}% ({Math.Round((decimal)totalBytes / 1024 / 1024, 2)}MB/{Math.Round((decimal)fileLength / 1024 / 1024, 2)}MB)"
                        };
                        // roundCount holds the previous block's percent, so the percent callback
                        // fires only when the rounded value rose since the last block.
                        if (percentCompleted != null && prozRounded > roundCount)
                        {
                            percentCompleted.Invoke(progress);
                        }

                        // The byte callback fires for every block, which is about once per MiB.
                        if (bytesWritten != null)
                        {
                            bytesWritten.Invoke(progress);
                        }

                        if (cancelFlag == true)
                        {
                            break;
                        }

                        roundCount = prozRounded;
                    }
                }
            }
            // The source is deleted only after both streams are closed and the whole copy has
            // finished without an exception.
            if (moveFile) File.Delete(SourceFilePath);
        }
    }
}
