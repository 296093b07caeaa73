/*
 * Runs a whole release build for the configured solutions. It restores and compiles each solution,
 * then runs the pre-build shell, copy and zip stages. It checks versions, fetches the latest
 * source from TF or Git, and can rebuild with NuGet debugging switched on and then off again.
 * After the custom pre-build stages it archives binaries and sources, builds the local, release
 * and source zips, and publishes to Squirrel and NuGet. Last come the post-build stages, the
 * version comparison file and protocol, the nuspec and signing. A failing checked step stops the
 * run and returns its OperationResult. The shell, copy and zip stage calls and several optional
 * steps are not checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZENSANIA.DevExpressGenericDialogs.Helper;
using AssemblyVersionChecker;
using AssemblyVersionChecker.Model;
using ZensaniaDataTransfer;
using ZensaniaDataTransfer.Constants;
using ZensaniaDataTransfer.DataContracts.Container;
using ZensaniaDataTransfer.DTO.Common;
using Ionic.Zip;
using Releaser.Constants;
using Releaser.Model;
using Releaser.Model.Settings;
using SquirrelReleaseHelperStandard;


namespace Releaser.Helper
{
    public static class BuildProcessHelper
    {
        /// <summary>
        /// Returns a Complete result when every checked step passes, otherwise the first failing
        /// result. The version is read from the built executable.
        /// </summary>
        public static OperationResult Build(Settings settings, LogHelper logHelper, out ModuleVersion version)
        {
            // Cleared first, so any return before the executable version is read leaves it null. A
            // NuGet publish failure later on returns with the version already set.
            version = null;
            // Only settings, settings.Solutions and logHelper are guarded here. The nested
            // settings objects used below are dereferenced directly.
            if (settings?.Solutions == null || logHelper == null)
                return OperationResult.Fail(string.Format(ReleaseOperationResultRessource.Error3ArguementsNotNullOrEmpty, "Build", "settings", "settings.Solutions", "logHelper"));

            var opResult = OperationResult.Fail(ReleaseOperationResultRessource.Error8UnknownError, "disabled in code");

            // An empty or whitespace filter keeps all solutions. Otherwise only names exactly
            // equal to the filter are kept; for example, filter "Core" keeps only the solution
            // named "Core". ToList fixes the set, so every later loop sees the same solutions, and
            // no match means those loops do nothing.
            var solutions = settings.Solutions.Where(x =>
                string.IsNullOrWhiteSpace(settings.ApplySolutionFilter) ||
                x.Name == settings.ApplySolutionFilter).ToList();

            // Packages are restored before each compile. The first failure is logged and returned,
            // and the remaining solutions are skipped.
            foreach (var solution in solutions)
            {
                opResult = PackageRestoreHelper.RestorePackages(settings, logHelper, solution);
                if (!opResult.ValidateOpResult())
                {
                    logHelper.LogError(opResult.ToLogMessage(), opResult.IsException);
                    return opResult;
                }

                opResult = CompilingHelper.Compile(settings, logHelper, solution);
                if (!opResult.ValidateOpResult())
                {
                    logHelper.LogError(opResult.ToLogMessage(), opResult.IsException);
                    return opResult;
                }
            }

            // The PreBuild stage runs shell executions, then copy operations, then zip operations,
            // each filtered by ExecutionTime and the selected copy groups. Uncategorized items are
            // passed as enabled only when the setting equals true. None of the three results is
            // inspected.
            ShellExecutionHelper.Execute(
                settings,
                logHelper,
                settings.ShellExecutions.Where(x => x.ExecutionTime == ExecutionTime.PreBuild)
                    .ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            CopyZipOperationHelper.ExecuteCopyOperations(
                settings,
                logHelper,
                settings.CopyOperations.Where(x => x.ExecutionTime == ExecutionTime.PreBuild)
                    .ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            CopyZipOperationHelper.ExecuteZipOperations(
                settings,
                logHelper,
                settings.ZipOperations.Where(x => x.ExecutionTime == ExecutionTime.PreBuild)
                    .ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            // This check is optional. When enabled, a failed result stops the build before any DLL
            // or source work.
            if (settings.VersionCompare.VersionIncrementCheckEnabled)
            {
                VersionHelper.CheckVersionIncrement(settings, logHelper, out OperationResult result);
                if (!result.ValidateOpResult())
                {
                    logHelper.LogError(result.ToLogMessage(), result.IsException);
                    return result;
                }
            }

            // The DLL version check always runs. Its sourceFileInfos output is kept for the
            // comparison file and protocol near the end. On failure only the message text is
            // logged.
            if (!VersionHelper.CheckDllVersions(settings, logHelper, out var resultFileChecker, out List<SingleFileInfo> sourceFileInfos))
            {
                logHelper.LogError(resultFileChecker.Message);
                return resultFileChecker;
            }


            // The TF path is updated once, before the per-solution fetch loop, and only when TF is
            // enabled.
            if (settings.TfToolSettings.TfEnabled)
            {
                TfHelper.UpdatePath(settings, logHelper);
            }

            // For each solution, the latest source comes from TF when enabled and from Git
            // otherwise. The solution folder is then copied into SourceCodePath, which is archived
            // and zipped further down.
            foreach (var solution in solutions)
            {
                opResult = settings.TfToolSettings.TfEnabled
                    ? TfHelper.GetLatestFromServer(settings, logHelper, solution)
                    : GitHelper.GetLatestFromServer(settings, logHelper, solution);

                if (!opResult.ValidateOpResult())
                {
                    logHelper.LogError(opResult.ToLogMessage(false), opResult.IsException);
                    return opResult;
                }

                opResult =
                    FileCopyHelper.CopyFiles(solution.SolutionPath, settings.SourceCodePath, null, logHelper, settings);

                if (!opResult.ValidateOpResult())
                {
                    logHelper.LogError(opResult.ToLogMessage(),
                        opResult.IsException);
                    return opResult;
                }
            }

            logHelper.LogInformation(string.Format(ReleaseOperationResultRessource.InformationDebugPath, settings.DebugBinOutputPath, settings.DebugWorkingPath));

            // With NuGet publication on, debugging is enabled and all solutions are rebuilt.
            // Debugging is then disabled and everything is rebuilt again, so the binaries left for
            // packaging come from the second rebuild. A compile failure in either loop hides the
            // loading bar and returns without logging here.
            if (settings.NugetPublicationSettings.NugetPublicationEnabled)
            {
                opResult = NugetDebugHelper.EnableNugetDebugging(settings);
                if (!opResult.ValidateOpResult())
                {
                    logHelper.LogError(opResult.ToLogMessage(), opResult.IsException);
                    return opResult;
                }


                ThreadingHelper.ShowLoadingbar(ReleaseOperationResultRessource.ProgressbarTitleRebuildWithDebug, 30);

                foreach (var solution in solutions)
                {
                    opResult = CompilingHelper.Compile(settings, logHelper, solution);

                    if (!opResult.ValidateOpResult())
                    {
                        ThreadingHelper.HideLoadingbar();
                        return opResult;
                    }
                }

                ThreadingHelper.HideLoadingbar();

                opResult = NugetDebugHelper.DisableNugetDebugging(settings);
                if (!opResult.ValidateOpResult())
                {
                    logHelper.LogError(opResult.ToLogMessage(), opResult.IsException);
                    return opResult;
                }

                ThreadingHelper.ShowLoadingbar(ReleaseOperationResultRessource.ProgressbarTitleRestoreRelease, 30);

                foreach (var solution in solutions)
                {
                    opResult = CompilingHelper.Compile(settings, logHelper, solution);

                    if (!opResult.ValidateOpResult())
                    {
                        ThreadingHelper.HideLoadingbar(false);
                        return opResult;
                    }
                }

                ThreadingHelper.HideLoadingbar(false);
            }

            // The CustomPreBuild stage runs after all compiling is done and before the binaries
            // and sources are archived. Its results are not checked.
            ShellExecutionHelper.Execute(
            settings,
            logHelper,
            settings.ShellExecutions.Where(x => x.ExecutionTime == ExecutionTime.CustomPreBuild)
                .ToList(),
            settings.CopyGroupSettings.SelectedGroups.ToList(),
            settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            CopyZipOperationHelper.ExecuteCopyOperations(
                settings,
                logHelper,
                settings.CopyOperations.Where(x => x.ExecutionTime == ExecutionTime.CustomPreBuild)
                    .ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            CopyZipOperationHelper.ExecuteZipOperations(
                settings,
                logHelper,
                settings.ZipOperations.Where(x => x.ExecutionTime == ExecutionTime.CustomPreBuild)
                    .ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);


            //Copying binaries
            if (Directory.Exists(settings.BinOutputPath) && Directory.EnumerateFileSystemEntries(settings.BinOutputPath).Any())
            {
                // The binary output is archived into the backup profiles path only when the folder
                // exists and has at least one entry.
                ArchiveHelper.CreateZip(settings.BinOutputPath, settings.TempWorkingPath, settings.BackupProfilesPath,
                    false, logHelper);
            }


            // The language table is optional. A missing export profile only gives a warning, and
            // the export result is discarded.
            if (settings.ProfileSettings.CreateEspLanguageTable)
            {
                if (settings.EspLanguageTableExportProfile == null)
                {
                    logHelper.LogWarning(ReleaseOperationResultRessource.InformationNoConnection);
                }
                else
                {
                    LanguageTableHelper.ExportLanguageTable(settings, logHelper, out _);
                }
            }

            // The source code copied in the fetch loop is archived the same way, again only when
            // the folder exists and is not empty.
            if (Directory.Exists(settings.SourceCodePath) && Directory.EnumerateFileSystemEntries(settings.SourceCodePath).Any())
            {
                ArchiveHelper.CreateZip(settings.SourceCodePath, settings.TempWorkingPath, settings.BackupProfilesPath,
                    false, logHelper);
            }

            if (settings.SquirrelPublicationSettings.SquirrelEnabled)
            {
                // A failed Squirrel publish is returned without a log entry here.
                opResult = SquirrelHelper.PublishSquirrel(settings.SquirrelPublicationSettings, settings, logHelper);

                if (!opResult.ValidateOpResult())
                {
                    return opResult;
                }
            }

            // The path is built from BinOutputPath and ProductName. For example, "C:\out" and
            // "App" give "C:\out\App.exe". An invalid version nulls the out value and fails the
            // build.
            version = AssemblyVersionHelper.GetModuleVersion(Path.Combine(settings.BinOutputPath, $"{settings.ProductName}.exe"));
            if (!version.IsValid())
            {
                logHelper.LogError(ReleaseOperationResultRessource.ErrorGetBinVersionInvalid);
                version = null;
                return OperationResult.Fail(ReleaseOperationResultRessource.ErrorGetBinVersionInvalid);
            }

            // Builds the local zip of the binaries with a readme file. A null or whitespace result
            // skips both the release zip and the source zip.
            var localzip =
                ZipHelper.CreateZip(settings.BinOutputPath, settings.TempWorkingPath, string.Empty, false, version.Version?.ToString(),
                    logHelper: logHelper,generateReadmeFile: true, settings: settings);

            if (!string.IsNullOrWhiteSpace(localzip))
            {

                #region [release zip]

                // The source zip normally reads from SourceCodePath. When the release zip path
                // starts with WorkingPath this becomes empty: for example, WorkingPath "C:\work"
                // and ReleaseZipPath "C:\work\rel" clear it.
                var actualZipSourcesPath = settings.SourceCodePath;

                if (settings.ReleaseZipSettings.ReleaseZipEnabled)
                {
                    // The copy operation is generated from the version string. If it is null, an
                    // error is logged and the build goes on without a release zip.
                    var releaseCopyOperation =
                        settings.ReleaseZipSettings.GenerateReleaseCopyOperation($"{version.Version}");

                    if (releaseCopyOperation != null)
                    {
                        // Files are copied first. Then the binaries are zipped into the
                        // operation's target directory, using the release file template and a
                        // readme.
                        CopyZipOperationHelper.CopyFiles(releaseCopyOperation, logHelper, settings);

                        ZipHelper.CreateZip(
                            settings.BinOutputPath,
                            settings.TempWorkingPath,
                            releaseCopyOperation.TargetDirectory,
                            false,
                            version.Version?.ToString(),
                            settings.ReleaseZipSettings.ReleaseZipFileTemplate,
                            logHelper,
                             generateReadmeFile: true,
                             settings: settings);
                    }
                    else
                    {
                        logHelper.LogError(ReleaseOperationResultRessource.ErrorCouldNotCreateReleaseZip);
                    }

                    if (settings.ReleaseZipSettings.ReleaseZipPath != null && settings.ReleaseZipSettings.ReleaseZipPath.StartsWith(settings.WorkingPath))
                    {
                        actualZipSourcesPath = string.Empty;
                    }
                }

                #endregion


                #region [source zip]
                // The source zip uses actualZipSourcesPath from above, the source template and the
                // "Sourcecode" argument. A null copy operation is logged and skipped.
                if (settings.SourceZipSettings.SourceZipEnabled)
                {
                    var zipSourceCopyOperation =
                        settings.SourceZipSettings.GenerateSourceZipCopyOperation($"{version.Version}");

                    if (zipSourceCopyOperation != null)
                    {
                        ZipHelper.CreateZip(
                        actualZipSourcesPath,
                        settings.TempWorkingPath,
                        zipSourceCopyOperation.TargetDirectory,
                        false,
                        version.Version?.ToString(),
                        settings.SourceZipSettings.SourceZipFileTemplate,
                        logHelper, "Sourcecode");
                    }
                    else
                    {
                        logHelper.LogError(ReleaseOperationResultRessource.ErrorCouldNotCreateSourcecodeZip);
                    }
                }
                #endregion
            }

            // NuGet publishing comes after all zips. A failure here stops the build before any
            // post-build stage runs.
            if (settings.NugetPublicationSettings.NugetPublicationEnabled)
            {
                opResult = NugetHelper.PublishNuget(
                    settings.NugetPublicationSettings,
                    logHelper,
                    settings);

                if (!opResult.ValidateOpResult())
                {
                    logHelper.LogError(opResult.ToLogMessage(), opResult.IsException);
                    return opResult;
                }
            }

            // The PostBuild stage, and then the CustomPostBuild stage, each run shell, copy and
            // zip in that order without checking results.
            ShellExecutionHelper.Execute(
               settings,
               logHelper,
               settings.ShellExecutions.Where(x => x.ExecutionTime == ExecutionTime.PostBuild).ToList(),
               settings.CopyGroupSettings.SelectedGroups.ToList(),
               settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            CopyZipOperationHelper.ExecuteCopyOperations(
                settings,
                logHelper,
                settings.CopyOperations.Where(x => x.ExecutionTime == ExecutionTime.PostBuild).ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            CopyZipOperationHelper.ExecuteZipOperations(
                settings,
                logHelper,
                settings.ZipOperations.Where(x => x.ExecutionTime == ExecutionTime.PostBuild).ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            ShellExecutionHelper.Execute(
               settings,
               logHelper,
               settings.ShellExecutions.Where(x => x.ExecutionTime == ExecutionTime.CustomPostBuild).ToList(),
               settings.CopyGroupSettings.SelectedGroups.ToList(),
               settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            CopyZipOperationHelper.ExecuteCopyOperations(
                settings,
                logHelper,
                settings.CopyOperations.Where(x => x.ExecutionTime == ExecutionTime.CustomPostBuild).ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            CopyZipOperationHelper.ExecuteZipOperations(
                settings,
                logHelper,
                settings.ZipOperations.Where(x => x.ExecutionTime == ExecutionTime.CustomPostBuild).ToList(),
                settings.CopyGroupSettings.SelectedGroups.ToList(),
                settings.CopyGroupSettings.UncategorizedCopyEnabled == true);

            // Without file infos from the DLL check, both the version comparison file and the
            // protocol are skipped.
            if (sourceFileInfos != null)
            {
                // The scan works on a copy passed by ref, so sourceFileInfos handed to the
                // protocol keeps the entries from the DLL check.
                var scannedFiles = new List<SingleFileInfo>(sourceFileInfos);
                // A trailing backslash is appended to WorkingPath before the scan.
                FileVersionScanner.ScanFilesForVersion(settings.WorkingPath + @"\", ref scannedFiles);
                // The scanned files are sorted by relative path before the comparison file is
                // written. A failed save only gives a warning.
                if (!FileVersionComparingHelper.GenerateFileVersionComparisonFile(
                    settings,
                    scannedFiles.OrderBy(x => x.RelativeFilePath).ToList()))
                {
                    logHelper.LogWarning(ReleaseOperationResultRessource.InformationCouldNotSaveComparX);
                }

                ThreadingHelper.ShowLoadingbar(ReleaseOperationResultRessource.ProgressbarTitleGeneratingProtocol);

                var successful = false;
                OperationResult operationResult = null;

                // The lambda sets successful and operationResult, which are read only after this
                // call returns. A failed protocol is logged as a warning and does not fail the
                // build.
                Task.Factory.ExecuteAndWaitNonBlocking(() => successful = ProtocolHelper.GenerateProtocol(
                settings,
                logHelper,
                sourceFileInfos,
                settings.BuildUser,
                out operationResult));

                ThreadingHelper.HideLoadingbar();

                if (!successful)
                {
                    logHelper.LogWarning(operationResult.ToLogMessage(false), operationResult.IsException);
                }
            }

            // A nuspec is generated only when NuspecSettings exists and is enabled. Its result is
            // discarded.
            if (settings.NuspecSettings?.IsNuspecEnabled == true)
            {
                NuspecGenerationHelper.GenerateNuspec(settings, version, logHelper, out _);
            }

            // Post-build signing needs signing enabled, a non-blank path, and that path, after
            // variable replacement, starting with BinOutputPath. The signing result is not
            // checked.
            if (settings.PostBuildSigning.IsSigningEnabled && !string.IsNullOrWhiteSpace(settings.SigningSettings.PostBuildSigningPath))
            {
                if (settings.SigningSettings.PostBuildSigningPath.ReplaceVariables().StartsWith(settings.BinOutputPath))
                    SigningHelper.Sign(settings, SigningTime.PostBuild, logHelper, out OperationResult opSignResult);
            }

            // Reaching this point counts as success. The result is shown as a notification and
            // then returned.
            opResult = OperationResult.Complete(ReleaseOperationResultRessource.InformationBuildFinishedSuccessfull);

            NotifyHelper.Instance.Show(opResult.ToLogMessage());

            return opResult;
        }
    }
}
