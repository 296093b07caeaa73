using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FileManagementHelper;
using FileManagementHelper.Model;
using NuGet.Configuration;
using NuGet.Versioning;
using Releaser.Model.Settings;
using OperationResult = EasDataTransfer.DTO.Common.OperationResult;
using Settings = Releaser.Model.Settings.Settings;

namespace Releaser.Helper
{
    /// <summary>
    /// Lets solutions that use a published NuGet package debug it: the package's dll folder in
    /// the local NuGet cache is backed up, gets the matching files of the debug build (NugetDebugPath)
    /// and is kept in sync with them until debugging is disabled, which restores the backup.
    /// </summary>
    public static class NugetDebugHelper
    {
        /// <summary>
        /// For each publication with EnableNugetDebugging: backs up the dll folder of the newest
        /// cached version (unless a backup from an earlier run still exists), copies the debug
        /// build's files whose names (without extension) match a package file, e.g. X.dll, X.pdb,
        /// X.xml, and watches the debug build folder for further changes.
        /// </summary>
        public static OperationResult EnableNugetDebugging(Settings settings)
        {
            try
            {
                foreach (var nuget in settings.NugetPublications.Where(x => x.EnableNugetDebugging && x.ChangeWatcher == null))
                {
                    var result = SetPaths(nuget, settings);
                    if (!result.Successful)
                        return result;

                    // An existing backup still holds the original package; a new one would hold the
                    // debug build.
                    if (!File.Exists(nuget.BackupZipfilePath))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(nuget.BackupZipfilePath));
                        var zipResult = Compressor.CompressToZipfile(new[] { new DirectoryToCompress { DirectoryPath = nuget.DestinationFullPath } }, nuget.BackupZipfilePath, null);
                        if (!zipResult.Successful)
                            return new OperationResult(false, $"Backup of {nuget.DestinationFullPath} failed: {zipResult.Message}", null, zipResult.Exception);
                    }

                    var packageFiles = new HashSet<string>(Directory.GetFiles(nuget.DestinationFullPath).Select(Path.GetFileNameWithoutExtension), StringComparer.OrdinalIgnoreCase);
                    var destination = nuget.DestinationFullPath;
                    foreach (var file in Directory.GetFiles(nuget.DebugSourceFullPath))
                        CopyDebugFile(file, destination, packageFiles);

                    nuget.ChangeWatcher = new FileSystemWatcher(nuget.DebugSourceFullPath);
                    nuget.ChangeWatcher.Changed += (s, e) => CopyDebugFile(e.FullPath, destination, packageFiles);
                    nuget.ChangeWatcher.Created += (s, e) => CopyDebugFile(e.FullPath, destination, packageFiles);
                    nuget.ChangeWatcher.Renamed += (s, e) => CopyDebugFile(e.FullPath, destination, packageFiles);
                    nuget.ChangeWatcher.EnableRaisingEvents = true;
                }
            }
            catch (Exception e)
            {
                return new OperationResult(e, false);
            }

            return new OperationResult();
        }

        /// <summary>
        /// Stops every watcher and puts each backed-up package folder back as it was. A
        /// publication without a backup (never enabled, or not in the cache) is skipped.
        /// </summary>
        public static OperationResult DisableNugetDebugging(Settings settings)
        {
            try
            {
                // Also runs when the profile has no publications at all.
                foreach (var nuget in settings.NugetPublications ?? new List<NugetPublicationSetting>())
                {
                    nuget.ChangeWatcher?.Dispose();
                    nuget.ChangeWatcher = null;

                    // After a restart of the program only the backup on disk is left; its paths are
                    // worked out again.
                    if (nuget.DestinationFullPath == null && !SetPaths(nuget, settings).Successful || !File.Exists(nuget.BackupZipfilePath))
                        continue;

                    Directory.Delete(nuget.DestinationFullPath, true);
                    var result = DeCompressor.DecompressFile(nuget.BackupZipfilePath, nuget.DestinationFullPath, new DeCompressorSettings { OverwriteOnExtract = true });
                    if (!result.Successful)
                        return new OperationResult(false, $"Restoring {nuget.DestinationFullPath} failed: {result.Message}", null, result.Exception);
                    File.Delete(nuget.BackupZipfilePath);
                }
            }
            catch (Exception e)
            {
                return new OperationResult(e, false);
            }

            return new OperationResult();
        }

        /// <summary>
        /// Debug build folder, the package's folder in the NuGet cache (global packages folder,
        /// NUGET_PACKAGES or the NuGet config), the folder of its dll (PathToDllForVersioning's
        /// file name, else Name.dll) in the newest cached version's lib folder, and the backup zip
        /// in NugetTemp.
        /// </summary>
        private static OperationResult SetPaths(NugetPublicationSetting nuget, Settings settings)
        {
            nuget.DebugSourceFullPath = nuget.NugetDebugPath.ReplaceWildcards(settings);
            nuget.NugetDestinationPath = Path.Combine(SettingsUtility.GetGlobalPackagesFolder(NuGet.Configuration.Settings.LoadDefaultSettings(null)), nuget.Name.ToLowerInvariant());
            // A subfolder, because publishing empties the files of NugetTemp\Name.
            nuget.BackupZipfilePath = Path.Combine(SettingsHelper.NugetTempPath.ReplaceWildcards(settings), nuget.Name, "DebugBackup", "DebugBackup.zip");
            if (!Directory.Exists(nuget.DebugSourceFullPath))
                return new OperationResult(false, $"The debug build folder of {nuget.Name} ({nuget.DebugSourceFullPath}) does not exist");

            var dllName = Path.GetFileName(nuget.PathToDllForVersioning.ReplaceWildcards(settings) ?? nuget.Name + ".dll");
            var libFolder = Directory.Exists(nuget.NugetDestinationPath)
                ? Directory.GetDirectories(nuget.NugetDestinationPath)
                           .Where(x => NuGetVersion.TryParse(Path.GetFileName(x), out _))
                           .OrderByDescending(x => NuGetVersion.Parse(Path.GetFileName(x)))
                           .Select(x => Path.Combine(x, "lib"))
                           .FirstOrDefault()
                : null;
            var dll = libFolder != null && Directory.Exists(libFolder)
                ? Directory.GetFiles(libFolder, dllName, SearchOption.AllDirectories).OrderBy(x => x).FirstOrDefault()
                : null;
            if (dll == null)
                return new OperationResult(false, $"{dllName} of {nuget.Name} was not found in the NuGet cache ({nuget.NugetDestinationPath})");

            nuget.DestinationFullPath = Path.GetDirectoryName(dll);
            return new OperationResult();
        }

        /// <summary>
        /// Copies a debug build file into the package folder when a package file has its name. The
        /// build may still be writing it, so a locked file is tried again for a few seconds; the
        /// next change event tries again after that.
        /// </summary>
        private static void CopyDebugFile(string file, string destination, HashSet<string> packageFiles)
        {
            if (!packageFiles.Contains(Path.GetFileNameWithoutExtension(file)))
                return;
            for (var i = 0; i < 10; i++)
            {
                try
                {
                    File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), true);
                    return;
                }
                catch (IOException)
                {
                    Thread.Sleep(300);
                }
            }
        }
    }
}
