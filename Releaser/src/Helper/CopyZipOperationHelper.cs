/*
 * Builds and runs two kinds of release step: copying files into a folder (optionally extracting
 * archives) and packing files into a zip archive. The two Manage methods show a form dialog that
 * fills a new or existing operation object and return it only when the user confirms. The two
 * Execute methods choose which stored operations run and pass each one to CopyFiles or ZipFiles.
 * Paths are passed through ReplaceVariables when saved from the dialog and through
 * ReplaceWildcards with the settings when an operation runs. File work that may fail briefly goes
 * through TryOperation, which uses the retry count from the copy-and-zip settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using EAS.DevExpressGenericDialogs.Model;
using EasDataTransfer.DTO.Releaser;
using FileManagementHelper;
using FileManagementHelper.Model;
using Ionic.Zip;
using Ionic.Zlib;
using Releaser.Model;
using Releaser.Model.Settings;
using SerializeHelper;

namespace Releaser.Helper
{
    public static class CopyZipOperationHelper
    {
        #region public methods
        /// <summary>
        /// Edits the given operation in place, or a new one when none is passed, and reports
        /// whether the dialog was confirmed with OK. On Cancel the out value is null and the passed
        /// object keeps its old values; on OK the out value is that same instance.
        /// </summary>
        public static bool ManageCopyOperation(out CopyOperation finishedCopyOperation,
            CopyOperation copyOperation = null)
        {
            // Decided before the null-coalescing assignment below, because afterwards the
            // operation is never null and the title could no longer say "Add".
            var isNewOperation = copyOperation == null;
            copyOperation ??= new CopyOperation();

            var dialog = new FormDialog((isNewOperation ? "Add" : "Modify") + " copy operation");
            var chkboxActivated = dialog.AddCheckbox("Active:", copyOperation.Activated);
            var txtboxName = dialog.AddTextbox("Name:", copyOperation.Name);
            var txtboxActionGroupName = dialog.AddTextbox("Operation groupname:", copyOperation.ActionGroupName,
                "To combine multiple copy processes in main view, you can set groupnames");
            var txtboxDescription = dialog.AddTextbox("Description:", copyOperation.Description, null, 50, 300, true);
            var selectorDestination = dialog.AddPathSelector("Destination path:", PathSelectorType.Folder,
                copyOperation.DestinationPath, "Path in bin folder, where the Files schould be copied.");
            var selectorFilesToCopy = dialog.AddPathSelector("Files to copy", PathSelectorType.File,
                string.Join(";", copyOperation.SourceFiles), "Files seperated by ;", true);
            // The folder selector takes a semicolon-joined list, so the single source folder is
            // wrapped in an array; a null folder joins to an empty string.
            var selectorFolderToCopy = dialog.AddPathSelector("Folder to copy", PathSelectorType.Folder,
                string.Join(";", new[] {copyOperation.SourceFolder}), null, true);
            var chkboxExtractZipFile = dialog.AddCheckbox("Extract zipfile:", copyOperation.ExtractZipFile);
            var passwordBoxZipPassword = dialog.AddPasswordBox("Password:", copyOperation.ArchivePassword);
            var txtboxPathInArchive = dialog.AddTextbox("Path in archive:", copyOperation.PathInsideArchive);
            var chbxExtractRelative = dialog.AddCheckbox("Relative path extr.:", copyOperation.ExtractRelative);
            var txtboxArchiveCriteria =
                dialog.AddTextbox("Archive selector:", copyOperation.ArchiveSearchCriteria);
            var chkboxAskFolder = dialog.AddCheckbox("Ask for destination:", copyOperation.AskForDestination, null, null, true);
            var chkboxOverwrite = dialog.AddCheckbox("Overwrite existing:", copyOperation.Overwrite);
            var chkboxClearDestination = dialog.AddCheckbox("Clear destination:", copyOperation.ClearDestinationBeforeCopy);
            var chbxPostZip = dialog.AddCheckbox("Execute after post ZIP:", copyOperation.IsPostZipOperation);
            var txtboxExcludes = dialog.AddTextbox("Excludes(CSV):", copyOperation.Excludes, "Exclude files, folders, extensions (e.g. *.config)", 50, 300, true);
            // Nothing is written back until OK, so cancelling leaves the stored operation
            // unchanged.
            if (dialog.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                copyOperation.Name = txtboxName.Text;
                copyOperation.ActionGroupName = txtboxActionGroupName.Text;
                copyOperation.Description = txtboxDescription.Text;
                // Checked is compared with true because the checkbox value can be null; an unset
                // box counts as false.
                copyOperation.Activated = (chkboxActivated.Checked == true);
                copyOperation.DestinationPath = ReplacementHelper.ReplaceVariables(selectorDestination.Path);
                // A null Paths value is kept as null rather than an empty list, and CopyFiles then
                // skips the source-file step.
                copyOperation.SourceFiles =
                    selectorFilesToCopy.Paths != null
                        ? new List<string>(
                            selectorFilesToCopy.Paths.Select(x => ReplacementHelper.ReplaceVariables(x)))
                        : null;
                copyOperation.AskForDestination = (chkboxAskFolder.Checked == true);
                copyOperation.Overwrite = (chkboxOverwrite.Checked == true);
                copyOperation.ClearDestinationBeforeCopy = (chkboxClearDestination.Checked == true);
                copyOperation.SourceFolder = ReplacementHelper.ReplaceVariables(selectorFolderToCopy.Path);
                copyOperation.Excludes = txtboxExcludes.Text;
                copyOperation.IsPostZipOperation = (chbxPostZip.Checked == true);
                copyOperation.ExtractZipFile = (chkboxExtractZipFile.Checked == true);
                copyOperation.ArchivePassword = passwordBoxZipPassword.Password;
                copyOperation.PathInsideArchive = txtboxPathInArchive?.Text;
                copyOperation.ArchiveSearchCriteria = txtboxArchiveCriteria?.Text;
                copyOperation.ExtractRelative = chbxExtractRelative?.Checked == true;

                finishedCopyOperation = copyOperation;
                return true;
            }

            finishedCopyOperation = default;
            return false;
        }

        /// <summary>
        /// Works the same way as ManageCopyOperation, but for zip settings: destination file,
        /// compression, password, append mode and content-file creation.
        /// </summary>
        public static bool ManageZipOperation(out ZipOperation finishedZipOperation, ZipOperation zipOperation = null)
        {
            var isNewOperation = zipOperation == null;
            zipOperation ??= new ZipOperation();

            var dialog = new FormDialog((isNewOperation ? "Add" : "Modify") + " zip operation");
            var chkboxActivated = dialog.AddCheckbox("Active:", zipOperation.Activated);
            var txtboxName = dialog.AddTextbox("Name:", zipOperation.Name);
            var txtboxActionGroupName = dialog.AddTextbox("Operation groupname:", zipOperation.ActionGroupName,
                "To combine multiple copy processes in main view, you can set groupnames");
            var txtboxDescription = dialog.AddTextbox("Description:", zipOperation.Description, null, 100, 300, true);
            var selectorDestinationFile = dialog.AddPathSelector("Destination file:", PathSelectorType.SaveFile,
                zipOperation.DestinationFile, "The created zip file");
            var selectorFilesToCopy = dialog.AddPathSelector("Files to zip", PathSelectorType.File,
                string.Join(";", zipOperation.SourceFiles), "Files seperated by ;", true);
            var selectorFolderToCopy = dialog.AddPathSelector("Folder to zip", PathSelectorType.Folder,
                string.Join(";", new[] {zipOperation.SourceFolder}), null, true);
            var txtboxPathInZipfile = dialog.AddTextbox("Path in zipfile:", zipOperation.PathInZipfile);
            var chkboxAskFolder = dialog.AddCheckbox("Ask for destination:", zipOperation.AskForDestination, null, null, true);
            var comboboxCompression = dialog.AddEnumCombobox<CompressionLevel>("Compression", zipOperation.Compression, null, 300, true);
            var txtPasswordBoxPassword = dialog.AddPasswordBox("Password", zipOperation.Password);
            var chkboxOverwrite = dialog.AddCheckbox("Overwrite existing:", zipOperation.Overwrite);
            var chkboxAppendFile = dialog.AddCheckbox("Append to existing zipfile:", zipOperation.AppendToExistingZipfile);
            var chkboxCreateZipContentFile = dialog.AddCheckbox("Create content file", zipOperation.CreateZipContentFile);
            var txtboxExcludes = dialog.AddTextbox("Excludes(CSV):", zipOperation.Excludes, "Exclude files, folders, extensions (e.g. *.config)", 50, 300, true);
            if (dialog.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                zipOperation.Name = txtboxName.Text;
                zipOperation.ActionGroupName = txtboxActionGroupName.Text;
                zipOperation.Description = txtboxDescription.Text;
                zipOperation.Activated = (chkboxActivated.Checked == true);
                zipOperation.DestinationFile = ReplacementHelper.ReplaceVariables(selectorDestinationFile.Path);
                zipOperation.SourceFiles =
                    selectorFilesToCopy.Paths != null
                        ? new List<string>(
                            selectorFilesToCopy.Paths.Select(x => ReplacementHelper.ReplaceVariables(x)))
                        : null;
                zipOperation.AskForDestination = (chkboxAskFolder.Checked == true);
                zipOperation.Overwrite = (chkboxOverwrite.Checked == true);
                zipOperation.AppendToExistingZipfile = (chkboxAppendFile.Checked == true);
                zipOperation.PathInZipfile = txtboxPathInZipfile.Text;
                // The `as` cast yields null when no compression level is selected, and ZipFiles
                // then keeps the library default.
                zipOperation.Compression = comboboxCompression.SelectedItem as CompressionLevel?;
                zipOperation.SourceFolder = ReplacementHelper.ReplaceVariables(selectorFolderToCopy.Path);
                zipOperation.Excludes = txtboxExcludes.Text;
                zipOperation.Password = txtPasswordBoxPassword.Password;
                zipOperation.CreateZipContentFile = chkboxCreateZipContentFile.Checked == true;

                finishedZipOperation = zipOperation;
                return true;
            }

            finishedZipOperation = default;
            return false;
        }

        /// <summary>
        /// Runs the copy operations in two passes. Active operations without a group name run
        /// first, and only when uncategorizedEnabled is set. After that, active operations whose
        /// group appears in enabledGroups run group by group. Inactive operations never run. A null
        /// enabledGroups list runs no grouped operations, and a null operation list runs nothing.
        /// </summary>
        public static void ExecuteCopyOperations(Settings settings, LogHelper logHelper,
            List<CopyOperation> copyOperations, List<string> enabledGroups, bool uncategorizedEnabled)
        {
            var uncategorizedOperations = copyOperations?
                .Where(x => x.Activated && string.IsNullOrWhiteSpace(x.ActionGroupName)).ToList();
            if (uncategorizedEnabled && uncategorizedOperations != null && uncategorizedOperations.Any())
            {
                uncategorizedOperations.ForEach(operation =>
                {
                    CopyFiles(operation, logHelper, settings, true);
                });
            }


            // GroupBy keeps groups in the order their first member appears in the list, and keeps
            // list order within each group. For example, the order A1, B1, A2 runs as A1, A2, then
            // B1.
            var operationsGroups = copyOperations?
                .Where(x => x.Activated && !string.IsNullOrWhiteSpace(x.ActionGroupName) && enabledGroups != null &&
                            enabledGroups.Contains(x.ActionGroupName))
                .GroupBy(x => x.ActionGroupName).ToList();
            if (operationsGroups != null && operationsGroups.Any())
            {
                operationsGroups.ForEach(operation =>
                {
                    // The group caption is shown before its members start; each member then
                    // replaces it with its own progress text.
                    ThreadingHelper.ShowLoadingbar("Executing copy operation " + operation.Key);
                    operation.ForEach(x => CopyFiles(x, logHelper, settings, true));
                });
            }
        }

        /// <summary>
        /// Fills the destination folder in up to three stages: an optional clear, a recursive copy
        /// of the source folder, and then the individual source files. A source folder that is set
        /// but missing ends the whole method, so the individual source files and the finish log are
        /// also skipped.
        /// </summary>
        public static void CopyFiles(CopyOperation copyOperation, LogHelper logHelper, Settings settings,
            bool showProcess = false)
        {
            logHelper.AddLog($"Starting copy operation {copyOperation.Name}");

            var destinationPath = ReplacementHelper.ReplaceWildcards(copyOperation.DestinationPath, settings);
            // The destination is created up front, so the clear step and the enumerations below
            // always find a folder.
            if (!Directory.Exists(destinationPath)) Directory.CreateDirectory(destinationPath);

            logHelper.AddLog($"Destintion: {destinationPath}", LogType.Detail);

            var destinationPathWithSlash = destinationPath.AddTrailingSlashes();

            // Files are deleted before folders so the files are retried one by one. Subfolders
            // that are already gone by the time they are reached are skipped by the existence
            // checks.
            if (copyOperation.ClearDestinationBeforeCopy)
            {
                Directory.GetFiles(destinationPathWithSlash, "*.*", SearchOption.AllDirectories).ForEach(s =>
                {
                    TryOperation(() =>
                    {
                        if (File.Exists(s)) File.Delete(s);
                    }, settings.CopyAndZipSettings.CopyOperationRetries, logHelper);
                });

                Directory.GetDirectories(destinationPathWithSlash, "*.*", SearchOption.AllDirectories).ForEach(s =>
                {
                    TryOperation(() =>
                    {
                        if (Directory.Exists(s)) Directory.Delete(s, true);
                    }, settings.CopyAndZipSettings.CopyOperationRetries, logHelper);
                });
            }

            var copyOperationSourceFolder =
                ReplacementHelper.ReplaceWildcards(copyOperation.SourceFolder, settings);
            if (!string.IsNullOrWhiteSpace(copyOperationSourceFolder))
            {
                logHelper.AddLog($"SourceFolder: {copyOperationSourceFolder}", LogType.Detail);
                if (!Directory.Exists(copyOperationSourceFolder))
                {
                    logHelper.AddLog($"SourceFolder does not exist, skipping copy");
                    return;
                }

                // Recreates every subfolder, empty ones included, by swapping the source prefix
                // for the destination prefix. For example, with source "C:\src" and destination
                // "D:\bin\", "C:\src\a\b" becomes "D:\bin\a\b".
                foreach (var sub in Directory.GetDirectories(copyOperationSourceFolder, "*.*",
                    SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(sub.Replace(copyOperationSourceFolder.AddTrailingSlashes(),
                        destinationPathWithSlash));
                }

                // Exclusion filtering happens before copying, so excluded files never reach the
                // destination.
                var filesToCopy = Directory
                    .GetFiles(copyOperationSourceFolder, "*.*", SearchOption.AllDirectories).AsQueryable()
                    .FilterExcludes(copyOperation.ExcludesList).ToList();

                // Copier returns a failure instead of throwing; it is rethrown so TryOperation retries and reports it.
                TryOperation(() =>
                {
                    // Each target path is built with the same prefix swap used for the folders
                    // above; the whole batch is one action, so a retry repeats the full batch.
                    var copyResult = Copier.CopyMoveFiles(filesToCopy.Select(x => new FileToCopy(x,
                            x.Replace(copyOperationSourceFolder.AddTrailingSlashes(), destinationPathWithSlash))),
                        new CopyFileSettings
                        {
                            Overwrite = copyOperation.Overwrite,
                            OnPercentCompleted = progress =>
                            {
                                if (showProcess)
                                {
                                    ThreadingHelper.ShowLoadingbar(
                                        $"Copying {copyOperation.Name} - {progress.CurrentEntry} of {progress.TotalEntries}",
                                        progress.Percent);
                                }
                            }
                        });
                    // Rethrowing the failure stored in the copy result is what makes TryOperation
                    // count it and retry.
                    if (copyResult.Exception != null) throw copyResult.Exception;
                }, settings.CopyAndZipSettings.CopyOperationRetries, logHelper);
            }

            // Blank entries are removed before the exclusion filter, and both run before the loop,
            // so the progress total counts only the files that remain.
            if (copyOperation.SourceFiles != null && copyOperation.SourceFiles.Any())
            {
                var allSourceFiles = copyOperation.SourceFiles.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                if (copyOperation?.ExcludesList?.Any() == true)
                {
                    allSourceFiles =
                        allSourceFiles.AsQueryable().FilterExcludes(copyOperation?.ExcludesList).ToList();
                }

                int currentFile = 1;
                allSourceFiles
                    .ForEach(x =>
                    {
                        var fullFilePath = ReplacementHelper.ReplaceWildcards(x, settings);
                        var fileName = Path.GetFileName(fullFilePath);
                        logHelper.AddLog("SourceFile: " + fileName, LogType.Detail);
                        // A path without a file name is skipped without advancing the progress
                        // counter.
                        if (string.IsNullOrWhiteSpace(fileName)) return;
                        // The existence check uses the source file's own name in the destination.
                        // This holds even when the file is an archive to extract, so an existing
                        // archive-named file blocks extraction unless overwrite is on.
                        if (!File.Exists(Path.Combine(destinationPathWithSlash, fileName)) ||
                            copyOperation.Overwrite)
                        {
                            if (copyOperation.ExtractZipFile)
                            {
                                // Extraction is not wrapped in TryOperation, so a failure here
                                // ends the operation at once; overwrite and archive selection are
                                // passed to the decompressor.
                                DeCompressor.DecompressFile(fullFilePath, destinationPath, new DeCompressorSettings()
                                {
                                    ArchivePassword = copyOperation.ArchivePassword,
                                    OverwriteOnExtract = copyOperation.Overwrite,
                                    ArchiveContentSelectorSettings = copyOperation.GetArchiveContentSelectorSettings(),
                                    OnPercentCompleted = progress =>
                                    {
                                        if (showProcess)
                                        {
                                            ThreadingHelper.ShowLoadingbar(
                                                $"Extracting {copyOperation.Name} - {progress.CurrentEntry} of {progress.TotalEntries}",
                                                progress.Percent);
                                        }
                                    }
                                });
                            }
                            else
                            {
                                TryOperation(() =>
                                {
                                    // Overwrite is passed as true because the skip decision was
                                    // already made above from copyOperation.Overwrite.
                                    File.Copy(fullFilePath, Path.Combine(destinationPathWithSlash, fileName), true);
                                }, settings.CopyAndZipSettings.CopyOperationRetries, logHelper);
                            }

                            if (showProcess)
                            {
                                // Percent is the processed count over the filtered total. For
                                // example, the 3rd of 4 files gives (int)(3 / 4.0 * 100) = 75.
                                ThreadingHelper.ShowLoadingbar(
                                    $"Copying {copyOperation.Name} - {currentFile} of {allSourceFiles?.Count()}",
                                    (int) ((double) currentFile / allSourceFiles.Count() * 100));
                            }

                            // Only files that were actually copied or extracted advance the
                            // counter; skipped files leave it unchanged.
                            currentFile++;
                        }
                    });
            }


            logHelper.AddLog($"Finished copy operation {copyOperation.Name}", LogType.Success);
        }

        /// <summary>
        /// Uses the same selection as ExecuteCopyOperations: ungrouped active operations first when
        /// enabled, then the enabled groups in order of first appearance, all passed to ZipFiles
        /// with progress shown.
        /// </summary>
        public static void ExecuteZipOperations(Settings settings, LogHelper logHelper,
            List<ZipOperation> zipOperations, List<string> enabledGroups, bool uncategorizedEnabled)
        {
            var uncategorizedOperations = zipOperations?
                .Where(x => x.Activated && string.IsNullOrWhiteSpace(x.ActionGroupName)).ToList();
            if (uncategorizedOperations?.Any() == true && uncategorizedEnabled)
            {
                uncategorizedOperations.ForEach(operation =>
                {
                    ZipFiles(operation, logHelper, settings, true);
                });
            }

            var operationsGroups = zipOperations?
                .Where(x => x.Activated && !string.IsNullOrWhiteSpace(x.ActionGroupName) && enabledGroups != null &&
                            enabledGroups.Contains(x.ActionGroupName))
                .GroupBy(x => x.ActionGroupName).ToList();
            if (operationsGroups != null && operationsGroups.Any())
            {
                operationsGroups.ForEach(operation =>
                {
                    ThreadingHelper.ShowLoadingbar("Executing operation " + operation.Key);
                    operation.ForEach(x => ZipFiles(x, logHelper, settings, true));
                });
            }
        }


        /// <summary>
        /// Builds or extends one zip archive. It checks the destination, optionally writes a
        /// content file next to it, adds the source folder and files under an optional path in the
        /// archive, drops excluded entries, and saves. It returns early without the finish log when
        /// the destination has no folder part, or when the file exists and neither overwrite nor
        /// append is set.
        /// </summary>
        public static void ZipFiles(ZipOperation zipOperation, LogHelper logHelper, Settings settings,
            bool showProcess = false)
        {
            logHelper.AddLog($"Starting zip operation {zipOperation.Name}");

            string destinationFile = ReplacementHelper.ReplaceWildcards(zipOperation.DestinationFile, settings);
            // Existence is captured before any delete below. An append keeps the file even when
            // overwrite is set, so the archive is then read from it and extended.
            var destinationFileExists = File.Exists(destinationFile);

            logHelper.AddLog($"Destintion: {destinationFile}", LogType.Detail);

            var destinationFileSplitted = Path.GetDirectoryName(destinationFile);
            // A destination with no folder part, such as a bare "out.zip", gives an empty
            // directory name, and the operation stops here without any message.
            if (string.IsNullOrWhiteSpace(destinationFileSplitted)) return;
            if (!Directory.Exists(destinationFileSplitted)) Directory.CreateDirectory(destinationFileSplitted);

            // An existing file is left alone unless overwrite or append permits touching it; this
            // is logged and the operation ends.
            if (destinationFileExists && !zipOperation.Overwrite && !zipOperation.AppendToExistingZipfile)
            {
                logHelper.AddLog(
                    $"Operation {zipOperation.Name} could not continue, destination file exists an overwrite was not enabled");
                return;
            }

            // The delete happens only for a plain overwrite, so appending with overwrite on still
            // reads the existing archive further down.
            if (zipOperation.Overwrite && !zipOperation.AppendToExistingZipfile && File.Exists(destinationFile)) File.Delete(destinationFile);
            // The content file is written before the archive is saved, and it is built from the
            // source folder and files, not from the archive entries.
            if (zipOperation.CreateZipContentFile)
                CreateContentFile(zipOperation, destinationFile, settings, logHelper);
            // ZipFile.Read loads an existing archive when appending; otherwise a new, empty
            // archive is created and the destination path is first used at Save.
            using (var zip = (zipOperation?.AppendToExistingZipfile ?? false) && destinationFileExists
                ? ZipFile.Read(destinationFile)
                : new ZipFile())
            {
                // Password and compression are set before any entries are added, because DotNetZip
                // applies these properties to entries added after they are set.
                if (!string.IsNullOrWhiteSpace(zipOperation.Password))
                    zip.Password = zipOperation.Password;
                if (zipOperation?.Compression != null)
                    zip.CompressionLevel = zipOperation.Compression.Value;

                var replacedSourceFolder = ReplacementHelper.ReplaceWildcards(zipOperation.SourceFolder, settings);

                var replacedPathInFile =
                    ReplacementHelper.ReplaceWildcards(zipOperation.PathInZipfile, settings);

                if (!string.IsNullOrWhiteSpace(replacedSourceFolder) && Directory.Exists(replacedSourceFolder))
                {
                    logHelper.AddLog($"SourceFolder: {replacedSourceFolder}", LogType.Detail);

                    // Without a path in the archive, the folder contents go to the archive root;
                    // with one, they go under that directory.
                    if (string.IsNullOrWhiteSpace(replacedPathInFile))
                        zip.AddDirectory(replacedSourceFolder);
                    else
                        zip.AddDirectory(replacedSourceFolder, replacedPathInFile);
                }


                if (zipOperation.SourceFiles?.Any() == true)
                {
                    zipOperation.SourceFiles.ForEach(x =>
                    {
                        var replacedFilePath = ReplacementHelper.ReplaceWildcards(x, settings);
                        logHelper.AddLog($"SourceFile: {replacedFilePath}", LogType.Detail);

                        // A missing source file is only logged, and the remaining files and the
                        // save still go ahead.
                        if (File.Exists(replacedFilePath))
                        {
                            if (string.IsNullOrWhiteSpace(replacedPathInFile))
                                zip.AddFile(replacedFilePath);
                            else
                                zip.AddFile(replacedFilePath, replacedPathInFile);
                        }
                        else
                            logHelper.AddLog(
                                $"Zip Operation {zipOperation.Name}: Sourcefile {x} does not exist and could not be copied");
                    });
                }

                // Exclusions run after all entries are added, so they also remove matching entries
                // that were already in an appended archive. Items starting with "*." remove entry
                // names ending in that extension; any other item removes names that contain it.
                // Both checks ignore case, so "*.config" drops "App.CONFIG" and "test" drops
                // "tests/a.dll".
                if (zipOperation.ExcludesList?.Any() == true)
                {
                    //remove if contains
                    zip.RemoveEntries(zip.Entries.Where(x =>
                            zipOperation.ExcludesList.Where(y => !y.StartsWith("*.")).Any(y => x.FileName.ToLowerInvariant().Contains(y.ToLowerInvariant())))
                        .ToList());

                    //remove extensions
                    zip.RemoveEntries(zip.Entries.Where(x => zipOperation.ExcludesList.Where(y => y.StartsWith("*."))
                        .Any(y => x.FileName.ToLowerInvariant().EndsWith(y.Replace("*", "").ToLowerInvariant()))).ToList());
                }

                if (showProcess)
                {
                    // The handler updates progress only before each entry is written; the percent
                    // is entries saved over total, so 5 of 20 shows 25.
                    zip.SaveProgress += (sender, args) =>
                    {
                        if (args.EventType == ZipProgressEventType.Saving_BeforeWriteEntry)
                        {
                            ThreadingHelper.ShowLoadingbar(
                                $"Packing {zipOperation.Name} - {args.EntriesSaved} of {args.EntriesTotal}",
                                (int) ((double) args.EntriesSaved / args.EntriesTotal * 100));
                        }
                    };
                }

                // For an archive that was read from destinationFile, saving to that same path
                // rewrites it with the combined entries.
                zip.Save(destinationFile);
            }

            logHelper.AddLog($"Finished zip operation {zipOperation.Name}", LogType.Success);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Writes an XML list of the files the zip operation is meant to contain, each with its
        /// name, full source path, file version and timestamps. A save failure is thrown, so it
        /// ends the zip operation before the archive is written.
        /// </summary>
        private static void CreateContentFile(ZipOperation zipOperation, string destinationFile, Settings settings, LogHelper logHelper)
        {
            logHelper.AddLog($"Starting to create content file",LogType.Detail);
            var fileList = new List<SingleFileInfo>();

            var sourceFolder = ReplacementHelper.ReplaceWildcards(zipOperation.SourceFolder, settings);
            // The content file sits next to the zip, with ".zip" removed and ".content.xml"
            // appended. For example, "out\rel.zip" becomes "out\rel.content.xml". It takes the zip's
            // resolved path, so a time token gives both files the same value.
            var fileName = destinationFile.Replace(".zip", string.Empty)+".content.xml";
            if (!string.IsNullOrWhiteSpace(sourceFolder) && Directory.Exists(sourceFolder))
            {
                Directory.GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories).ForEach(x =>
                {
                    fileList.Add(new SingleFileInfo
                    {
                        Filename = Path.GetFileName(x),
                        SourceFullFilePath = x,
                        FileVersion = GetFileVersion(x),
                        CreationDate = File.GetCreationTime(x),
                        ModifyDate = File.GetLastWriteTime(x)
                    });
                });
            }

            zipOperation.SourceFiles?.Select(x => ReplacementHelper.ReplaceWildcards(x, settings)).ToList().ForEach(x =>
            {
                // Source files are checked with their wildcards replaced, as the zip adds them.
                if (!File.Exists(x)) return;
                fileList.Add(new SingleFileInfo
                {
                    Filename = Path.GetFileName(x),
                    SourceFullFilePath = x,
                    FileVersion = GetFileVersion(x),
                    CreationDate = File.GetCreationTime(x),
                    ModifyDate = File.GetLastWriteTime(x)
                });
            });

            // Uses the same two exclusion rules as the zip entries, but checks the full source
            // path instead of the entry name, so a contains-item can also match folder names above
            // the source folder.
            if (zipOperation.ExcludesList?.Any() == true)
            {
                //remove if contains
                fileList.RemoveAll(x =>
                    zipOperation.ExcludesList.Where(y => !y.StartsWith("*.")).Any(y =>
                        x.SourceFullFilePath.ToLowerInvariant().Contains(y.ToLowerInvariant())));

                //remove extensions
                fileList.RemoveAll(x => zipOperation.ExcludesList.Where(y => y.StartsWith("*."))
                    .Any(y =>
                        x.SourceFullFilePath.ToLowerInvariant().EndsWith(
                            y.Replace("*", "").ToLowerInvariant())));
            }

            // The content file's path is split into folder and name because the serializer takes
            // them separately.
            var saveResult = new Serializer().SaveObjectToXml(new ZipFileContent {SingleFileInfos = fileList},
                Path.GetDirectoryName(fileName), Path.GetFileName(fileName));
            if (!saveResult.Successful) throw saveResult.Exception;
            logHelper.AddLog($"Successfuly created content file", LogType.Detail);
        }

        /// <summary>
        /// Runs the action until it succeeds, allowing retriesCount retries after the first try,
        /// with a one-second pause after each failure. With retriesCount 2, tries 1 and 2 fail and
        /// are logged, and a failure on try 3 is rethrown. With 0, the first failure is rethrown
        /// after the pause.
        /// </summary>
        private static void TryOperation(Action action, int retriesCount, LogHelper logHelper)
        {
            int retryCountDone = 1;
            while (true)
            {
                try
                {
                    action?.Invoke();
                    break;
                }
                catch (Exception ex)
                {
                    // The counter is copied into a local so the loading-bar callback shows the try
                    // that failed, not a later value.
                    var currentTry = retryCountDone;
                    ThreadingHelper.AppendLoadingbar(s =>
                        string.Format("{0} ({1} try)", s, currentTry));
                    Thread.Sleep(1000);
                    // The pause and the loading-bar note happen before this check, so even the
                    // final, rethrown failure waits one second first.
                    if (retryCountDone > retriesCount) throw;
                    retryCountDone++;

                    logHelper.AddLog(
                        $"Error occured:\n{ex.GetAllExceptionmessages()}\n\nWill try again ({retryCountDone}\\{retriesCount})",
                        LogType.Detail);
                }
            }
        }

        /// <summary>
        /// Returns the leading numeric part of the file version resource, or null when there is
        /// none or it cannot be read.
        /// </summary>
        private static Version GetFileVersion(string path)
        {
            try
            {
                var resultString = System.Diagnostics.FileVersionInfo.GetVersionInfo(path).FileVersion;
                if (string.IsNullOrWhiteSpace(resultString)) return null;
                var versionString = System.Text.RegularExpressions.Regex
                    .Match(resultString, @"^(\d{1,10}\.){2,3}(\d{1,10})").Value;
                return string.IsNullOrWhiteSpace(versionString)
                    ? null
                    : new Version(versionString);
            }
            catch (Exception ex)
            {
                // Any error, including a part too large for Version, is written to the console and
                // turned into null, so one odd file never stops the content file.
                Console.WriteLine(ex);
                return null;
            }
        }
        #endregion
    }
}
