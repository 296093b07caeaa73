using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using AssemblyVersionChecker;
using AssemblyVersionChecker.Model;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Helper;
using EasDataTransfer.DTO.Common;
using EasDataTransfer.DTO.Releaser;
using Releaser.Model;
using Releaser.Model.Settings;
using Releaser.View;
using SerializeHelper;
using Settings = Releaser.Model.Settings.Settings;
using SingleFileInfo = AssemblyVersionChecker.Model.SingleFileInfo;

namespace Releaser.Helper
{
    /// <summary>
    /// The version checks of a build: the product version must go up, and the assembly versions of
    /// the built DLLs are compared with those of the last accepted build.
    /// </summary>
    public static class VersionHelper
    {
        /// <summary>
        /// File in the compare destination folder that keeps the assembly versions of the last
        /// accepted build.
        /// </summary>
        private const string AssemblyVersionsFileName = nameof(AssemblyVersions) + ".xml";

        /// <summary>
        /// Fails unless the product version of the current file is higher than the previous one. The
        /// previous version is read from the previous file when one is set, otherwise from the
        /// Version of the previous build's BuildInfo JSON.
        /// </summary>
        public static bool CheckVersionIncrement(Settings settings, LogHelper logHelper, out OperationResult operationResult)
        {
            var compareSettings = settings.VersionCompareSettings;
            var currentFile = compareSettings.CurrentFileCheckIncrementPath.ReplaceWildcards(settings);
            var previousFile = compareSettings.PreviousFileToCheckIncrementPath.ReplaceWildcards(settings);
            var buildInfoFile = compareSettings.PrevVersionBuildinfoFilePath.ReplaceWildcards(settings);

            if (!File.Exists(currentFile))
                return Fail(logHelper, $"File for the current version not found: {currentFile}", out operationResult);
            var currentVersion = new ModuleVersion(FileVersionInfo.GetVersionInfo(currentFile).ProductVersion);

            ModuleVersion previousVersion;
            if (!string.IsNullOrWhiteSpace(previousFile))
            {
                if (!File.Exists(previousFile))
                    return Fail(logHelper, $"File for the previous version not found: {previousFile}", out operationResult);
                previousVersion = new ModuleVersion(FileVersionInfo.GetVersionInfo(previousFile).ProductVersion);
            }
            else
            {
                var buildInfo = string.IsNullOrWhiteSpace(buildInfoFile) ? null : new Deserializer().OpenFromJson<BuildInfo>(Path.GetDirectoryName(buildInfoFile), Path.GetFileName(buildInfoFile), out _);
                if (string.IsNullOrWhiteSpace(buildInfo?.Version))
                    return Fail(logHelper, $"No previous version could be read from the BuildInfo file {buildInfoFile}", out operationResult);
                previousVersion = new ModuleVersion(buildInfo.Version);
            }

            logHelper.AddLog($"Current version {currentVersion}, previous version {previousVersion}");
            if (currentVersion <= previousVersion)
                return Fail(logHelper, $"The version {currentVersion} is not higher than the previous version {previousVersion}", out operationResult);

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Compares the assembly versions of the DLLs under the binaries path with those stored in the
        /// compare destination and shows the result for confirmation, unless AutoSkipConfirmDialog is
        /// set. Once accepted, the current versions are stored as the previous ones for the next
        /// check. sourceFileInfos lists every dll and exe of the binaries path for the protocol.
        /// </summary>
        public static bool CheckDllVersions(Settings settings, LogHelper logHelper, out OperationResult operationResult, out List<SingleFileInfo> sourceFileInfos)
        {
            sourceFileInfos = null;
            var binariesPath = settings.BinariesPath.ReplaceWildcards(settings);
            var compareDestination = settings.VersionCompareSettings.AllFileVersionCompareDestinationPath.ReplaceWildcards(settings);
            if (!Directory.Exists(binariesPath))
                return Fail(logHelper, $"Binaries path not found: {binariesPath}", out operationResult);
            if (string.IsNullOrWhiteSpace(compareDestination))
                return Fail(logHelper, "No compare destination set for the DLL versions", out operationResult);

            var files = Directory.GetFiles(binariesPath, "*.*", SearchOption.AllDirectories)
                .Where(x => new[] {".exe", ".dll"}.Contains(Path.GetExtension(x), StringComparer.OrdinalIgnoreCase)).ToList();
            var currentFile = 1;
            sourceFileInfos = files.Select(x => GetModuleVersion(x, ref currentFile, files.Count, SingleFileType.Source)).Where(x => x != null).ToList();

            var versionChecker = new VersionChecker(compareDestination, AssemblyVersionsFileName);
            versionChecker.CheckAsselblyVersions(binariesPath, out var checkedVersions);
            // The constructor with the versions works out Action and NeedsConfirmation.
            var assemblyInfos = checkedVersions.Select(x => new AssemblyVersionInfo(x.AssemblyName, x.CurrentVersion, x.PreviousVersion) {AssemblyPath = x.AssemblyPath}).ToList();
            assemblyInfos.Where(x => x.NeedsConfirmation).ToList()
                .ForEach(x => logHelper.AddLog($"{x.AssemblyName}: {x.Action} ({x.PreviousVersion?.ToString() ?? "-"} -> {x.CurrentVersion?.ToString() ?? "-"})", LogType.Warning));
            logHelper.AddLog($"{assemblyInfos.Count} assemblies compared, {assemblyInfos.Count(x => x.NeedsConfirmation)} changed");

            if (!settings.VersionCompareSettings.AutoSkipConfirmDialog && !ConfirmVersions(assemblyInfos))
                return Fail(logHelper, "The DLL versions were not confirmed", out operationResult);

            // Removed assemblies are dropped, so they are reported once.
            var acceptedVersions = assemblyInfos.Where(x => !x.IsMissing).ToList();
            acceptedVersions.ForEach(x => x.PreviousVersion = x.CurrentVersion);
            Directory.CreateDirectory(compareDestination);
            versionChecker.SaveAssemblyVersions(acceptedVersions);

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// File name, file version, MD5 hash and type of one file, or null when it cannot be read.
        /// current counts the files read so far (out of total) and moves the loading bar when one
        /// is shown.
        /// </summary>
        public static SingleFileInfo GetModuleVersion(string path, ref int current, int total, SingleFileType type)
        {
            if (DXSplashScreen.IsActive)
                ThreadingHelper.ShowLoadingbar($"Reading file {current} of {total}: {Path.GetFileName(path)}", current, total);
            current++;
            try
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(path);
                return new SingleFileInfo
                {
                    Filename = Path.GetFileName(path),
                    FileVersion = new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart),
                    FileHash = HashingHelper.CalculateMD5(path),
                    Type = type
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Shows the versions in VersionConfirmation on the UI thread; true when confirmed with OK.
        /// </summary>
        private static bool ConfirmVersions(List<AssemblyVersionInfo> assemblyInfos)
        {
            ThreadingHelper.HideLoadingbar();
            return Application.Current.Dispatcher.InvokeIfRequired(() =>
                new VersionConfirmation(assemblyInfos) {Title = "Confirm DLL versions"}.ShowDialog(MessageBoxButton.OKCancel)) == MessageBoxResult.OK;
        }

        private static bool Fail(LogHelper logHelper, string message, out OperationResult operationResult)
        {
            logHelper.AddLog(message, LogType.Error);
            operationResult = new OperationResult(false, message);
            return false;
        }
    }
}
