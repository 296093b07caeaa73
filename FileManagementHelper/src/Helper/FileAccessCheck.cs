namespace FileManagementHelper.Helper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Model;

    /// <summary>
    /// Files are only opened and closed here, never changed, created or copied.
    /// </summary>
    public static class FileAccessCheck
    {
        /// <summary>
        /// Checks that every existing file that the elements would overwrite at their own Destination can be opened for
        /// writing; the first one that can't makes the result unsuccessful.
        /// </summary>
        public static OperationResult AllFilesWritable(IEnumerable<ICopyElement> copyElements)
        {
            var destinationFiles = new List<string>();
            foreach (var copyElement in copyElements)
            {
                // An element without its own Destination is skipped, so copies into the Copier's
                // folder are not checked here.
                if (copyElement is FileToCopy file && !string.IsNullOrWhiteSpace(file.Destination))
                {
                    destinationFiles.Add(file.Destination);
                }

                if (copyElement is DirectoryToCopy directory && !string.IsNullOrWhiteSpace(directory.Destination))
                {
                    // This runs outside the try below, so a missing source folder throws to the
                    // caller instead of giving a failed result.
                    foreach (var sourceFile in Directory.GetFiles(directory.SourceDirectory, "*.*", SearchOption.AllDirectories))
                    {
                        // The source tree is mirrored: each file's path relative to
                        // SourceDirectory is joined onto Destination.
                        destinationFiles.Add(Path.Combine(directory.Destination, Path.GetRelativePath(directory.SourceDirectory, sourceFile)));
                    }
                }
            }

            foreach (var destinationFile in destinationFiles)
            {
                try
                {
                    // A file that does not exist yet cannot block a copy, so only files that would
                    // be overwritten are checked.
                    if (File.Exists(destinationFile))
                    {
                        // FileMode.Open with write access does not truncate, and FileShare.None
                        // also fails while another process holds the file open.
                        using (new FileStream(destinationFile, FileMode.Open, FileAccess.Write, FileShare.None))
                        {
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any exception counts as not writable, whether it is access denied, a sharing
                    // violation or a bad path.
                    return new OperationResult($"File {destinationFile} is not writable", exception);
                }
            }

            return new OperationResult();
        }
    }
}
