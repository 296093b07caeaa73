/*
 * Runs a whole release for the configured solutions as one ordered pipeline: an optional source
 * fetch with TF.exe, NuGet restore, pre-build copy, zip and shell steps, msbuild per selected
 * solution, version and DLL checks, signing, language table export, protocol, source archive,
 * nuspec, NuGet and Squirrel publication, then post-build signing, copy, zip and shell steps. Each
 * step runs only when its settings flags are set, in the order written, and the first failing step
 * returns its OperationResult so all later steps are skipped. Most long steps run through
 * ExecuteAndWaitNonBlocking with a closure that writes a local success flag and an out result,
 * which are read once the wait returns. The public Build mutates the shared Settings object
 * (VersionFromVersionPath, copy and zip destinations) and passes sourceFileInfos from the DLL
 * check and the chosen build user on to protocol generation.
 */
using AssemblyVersionChecker.Model;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Dialogs;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using EAS.DevExpressGenericDialogs.Model;
using EasDataTransfer.DTO.Common;
using Ionic.Zip;
using Ionic.Zlib;
using Microsoft.Win32;
using Releaser.Model;
using Releaser.Model.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Releaser.Helper
{
    /// <summary>
    /// Static helper with no fields of its own. All state moves through the Settings argument, the
    /// LogHelper and locals of the public Build, and every private step reports back as a bool plus
    /// an out OperationResult.
    /// </summary>
    public static class BuildProcessHelper
    {
        /// <summary>
        /// The version out parameter gets the version read from the file (also kept on
        /// settings.VersionFromVersionPath) when the run succeeds, and stays null otherwise.
        /// </summary>
        public static OperationResult Build(Settings settings, LogHelper logHelper, out ModuleVersion version)
        {
            // Set only at the very end of a run that completes. Every early return leaves it null.
            version = null;
            // Filled only by the DLL version check. When that check is off, it stays null and is
            // passed to protocol generation as null.
            List<SingleFileInfo> sourceFileInfos = null;
            // Stays null unless this machine is a build machine and a name is picked in the dialog
            // below.
            string buildUser = null;
            // Resolved once and reused after every compiled solution to refresh the version.
            var pathForVersioning = ReplacementHelper.ReplaceWildcards(settings.FilePathForVersioning, settings);
            // Reads the version before any compile, so a value exists even when no solution is
            // compiled. If the file is missing, the earlier value in settings is kept.
            if (!string.IsNullOrWhiteSpace(pathForVersioning) && File.Exists(pathForVersioning)) settings.VersionFromVersionPath = new ModuleVersion(FileVersionInfo.GetVersionInfo(pathForVersioning).ProductVersion);
            // Null folder or file name parts become empty strings. For example, a null
            // ZipSourcesTo with ZipSourcesFilename "src.zip" gives the relative path "src.zip".
            // The save dialog further down can replace this path.
            var actualZipSourcesPath = ReplacementHelper.ReplaceWildcards(Path.Combine(settings.SourceCodeBackupSettings.ZipSourcesTo ?? "", settings.SourceCodeBackupSettings.ZipSourcesFilename ?? ""), settings);

            // The ?.Any() == true form treats a null BuilderNames list like an empty one, so the
            // dialog is skipped in both cases.
            if (SettingsHelper.SystemSettings.IsBuildmachine && (SettingsHelper.SystemSettings.BuilderNames?.Any() == true))
            {
                var dialog = new FormDialog("Select Builduser", "This machine is configured as a buildmachine. To determine, wo has started the build, please select your name.");
                // The names are boxed to object because the radio group takes a list of objects.
                // The returned item is read for its selection after the dialog closes.
                var itemToBeSelected = dialog.AddRadioGroup("User", items: SettingsHelper.SystemSettings.BuilderNames.Select(x=>(object)x).ToList());

                // Cancel and OK without a selection both abort here, before any source, restore or
                // build work has started.
                if (dialog.ShowDialog(MessageBoxButton.OKCancel) != MessageBoxResult.OK || itemToBeSelected.SelectedItem == null) return new OperationResult(false, "Build was aborted by user");

                buildUser = itemToBeSelected.SelectedItem.ToString();
                // The same name is handed to protocol generation later.
                logHelper.AddLog($"Task started on buildmachine by {buildUser}");
            }

            // The closure assigns the captured successful and operationResult locals. They are
            // only read after ExecuteAndWaitNonBlocking has returned.
            if (settings.LoadSourceCode)
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = LoadSourceCode(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    // The catch blocks in Build all follow the same pattern: hide the loading bar,
                    // log a short message and then the full exception chain, and return a failed
                    // result built from the exception.
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error loading source code:\n\n{e.Message}. More in detailed log.", LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // Paths are checked only after sources were fetched, so folders created by TF.exe
            // already exist by now. The first active solution with a missing folder or .sln file
            // ends the run.
            foreach (var solution in settings.Solutions.Where(x => x.Active))
            {
                var solutionPath = ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings);
                if (!Directory.Exists(solutionPath))
                {
                    logHelper.AddLog($"Solution Path ({solutionPath}) for Solutuion {solution.Name} does not exist", LogType.Warning);
                    return new OperationResult(false, $"Solution Path for Solutuion {solution.Name} does not exist");
                }

                // SlnCompletePath is resolved separately from SolutionPath, so the folder can
                // exist while the .sln file inside it does not.
                if (!File.Exists(ReplacementHelper.ReplaceWildcards(solution.SlnCompletePath, settings)))
                {
                    logHelper.AddLog($"Solution .sln for Solutuion {solution.Name} does not exist", LogType.Warning);
                    return new OperationResult(false, $"Solution .sln for Solutuion {solution.Name} does not exist");
                }
            }

            // Runs one restore per active solution that has LoadNugetPackages set, in the order of
            // settings.Solutions, and stops at the first solution whose restore is declined or
            // fails.
            if (settings.RestoreNugetFiles)
                foreach (var solution in settings.Solutions.Where(x => x.Active && x.LoadNugetPackages))
                    try
                    {
                        var successful = true;
                        OperationResult operationResult = null;
                        TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                            successful = RestoreNugetFiles(settings, logHelper, solution, out operationResult));
                        if (!successful) return operationResult;
                    }
                    catch (Exception e)
                    {
                        ThreadingHelper.HideLoadingbar(true);
                        logHelper.AddLog(
                            $"Error restoring Nuget packages for solution {solution.Name}:\n\n{e.Message}. More in detailed log.",
                            LogType.Error);
                        logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                        return new OperationResult(e, false);
                    }

            

            // Asked only when sources are archived and the path should be chosen at run time. A
            // cancelled dialog aborts the whole run here, before any pre-build step has run.
            if (settings.SourceCodeBackupSettings.ArchivateSourcecode && settings.SourceCodeBackupSettings.AskForZipSourcesToPath)
            {
                // The dialog starts in the configured folder with wildcards resolved and suggests
                // the configured file name.
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Zip Files(*.zip)|*.zip",
                    FileName = settings.SourceCodeBackupSettings.ZipSourcesFilename,
                    InitialDirectory = ReplacementHelper.ReplaceWildcards(settings.SourceCodeBackupSettings.ZipSourcesTo, settings)
                };

                // The picked file overrides the default path built at the top, and the archive
                // step uses it later.
                if (saveFileDialog.ShowDialog() == true) actualZipSourcesPath = saveFileDialog.FileName;
                else
                {
                    logHelper.AddLog("No file for sources .zip picked. Build cannot continue.", LogType.Warning);
                    return new OperationResult(false, "No file for releases .zip picked");
                }
            }

            // Destinations for both pre and post build copies are gathered now for the same
            // reason. A null list counts as empty. A cancelled dialog keeps the configured
            // path.
            (settings.CopyAndZipSettings.PreBuildCopyOperations ?? new List<CopyOperation>()).Concat(settings.CopyAndZipSettings.PostBuildCopyOperations ?? new List<CopyOperation>())
                .ForEach(x =>
                {
                    // Only operations flagged AskForDestination are asked. The picked folder is
                    // written into the shared CopyOperation, so the copy steps that follow see it.
                    if (x.AskForDestination)
                    {
                        // The dialog opens on the configured destination with its wildcards
                        // resolved, and the operation name is shown as the description.
                        var folderBrowserDialog = new DXFolderBrowserDialog
                        {
                            Description = x.Name ?? "",
                            SelectedPath = ReplacementHelper.ReplaceWildcards(x.DestinationPath, settings),
                            ShowNewFolderButton = true
                        };


                        if (folderBrowserDialog.ShowDialog() == true) x.DestinationPath = folderBrowserDialog.SelectedPath;
                    }
                });

            // Zip destinations use the same rule as the copy destinations above.
            (settings.CopyAndZipSettings.PreBuildZipOperations ?? new List<ZipOperation>()).Concat(settings.CopyAndZipSettings.PostBuildZipOperations ?? new List<ZipOperation>())
                .ForEach(x =>
                {
                    // Only operations flagged AskForDestination are asked. A confirmed dialog
                    // overwrites DestinationFile on the shared ZipOperation.
                    if (x.AskForDestination)
                    {
                        // No initial directory is set here. The current DestinationFile value is
                        // offered as the file name just as it is stored, without resolving
                        // wildcards.
                        var saveFileDialog = new SaveFileDialog
                        {
                            Filter = "Zip Files(*.zip)|*.zip",
                            Title = x.Name ?? "",
                            FileName = x.DestinationFile
                        };


                        if (saveFileDialog.ShowDialog() == true) x.DestinationFile = saveFileDialog.FileName;
                    }
                });

            // Pre-build copies and pre-build zips share the PreBuildEnabled flag but are separate
            // blocks, so a failing copy step stops the run before any zip is written.
            if (settings.CopyAndZipSettings?.PreBuildEnabled==true)
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = ExecutePreBuildCopyOperations(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error executing pre build copy operations:\n\n{e.Message}. More in detailed log.",
                        LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // Runs after the pre-build copies. A null CopyAndZipSettings makes the == true test
            // false and skips it.
            if (settings.CopyAndZipSettings?.PreBuildEnabled==true)
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = ExecutePreBuildZipOperations(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error executing pre build zip operations:\n\n{e.Message}. More in detailed log.",
                        LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // Pre-build shell commands run after the pre-build copy and zip steps and before any
            // compile.
            if (settings.ShellExecutionSettings?.PreBuildEnabled==true)
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = ExecutePreBuildShellExecute(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog(
                        $"Error executing pre build shell execute operations:\n\n{e.Message}. More in detailed log.",
                        LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // A null or empty ProjectsToCompile skips compiling. Solutions are built in the order
            // of settings.Solutions, not the order of the id list, and only active ones are built.
            if (settings.ProjectsToCompile?.Any() == true)
                foreach (var solution in settings.Solutions.Where(x=>x.Active&&settings.ProjectsToCompile.Contains(x.Id)))
                    try
                    {
                        var successful = true;
                        OperationResult operationResult = null;
                        TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                            successful = Build(settings, logHelper, solution, out operationResult));
                        if (!successful) return operationResult;

                        // The version is read again after each successful compile, so after the
                        // loop it holds what the file reported after the last compiled solution.
                        if (!string.IsNullOrWhiteSpace(pathForVersioning) && File.Exists(pathForVersioning))
                            settings.VersionFromVersionPath = new ModuleVersion(FileVersionInfo.GetVersionInfo(pathForVersioning).ProductVersion);
                    }
                    catch (Exception e)
                    {
                        ThreadingHelper.HideLoadingbar(true);
                        logHelper.AddLog($"Error compiling solution {solution.Name}:\n\n{e.Message}. More in detailed log.", LogType.Error);
                        logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                        return new OperationResult(e, false);
                    }

            // Runs after compiling, so it checks the freshly built output. This block shows and
            // hides its own loading bar.
            if (settings.CheckVerionNumber)
            {
                ThreadingHelper.ShowLoadingbar("Checking application version");
                logHelper.AddLog("Checking application version");
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = VersionHelper.CheckVersionIncrement(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog("Error checking version increment. More in detailed log.", LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog("Version successfuly checked",LogType.Success);
            }
            
            // This check has no try block of its own. On success it fills sourceFileInfos through
            // its out parameter, and the protocol uses that value.
            if (settings.CheckDllVersions)
            {
                ThreadingHelper.ShowLoadingbar("Checking DLL Versions");
                logHelper.AddLog("Checking DLL Versions");
                var successful = true;
                OperationResult operationResult = null;
                TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                    successful = VersionHelper.CheckDllVersions(settings, logHelper, out operationResult, out sourceFileInfos));
                if (!successful) return operationResult;
                logHelper.AddLog("DLL Versions successfuly checked",LogType.Success);
            }

            // Build-time signing runs on the calling thread, not through
            // ExecuteAndWaitNonBlocking, after the version and DLL checks.
            if (settings.SigningSettings.SingingEnabled && settings.SigningSettings.BuildSignFiles)
                try
                {
                    if (!SigningHelper.Sign(settings, SigningTime.Build, logHelper, out var operationResult))
                        return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error signing files:\n\n{e.Message}. More in detailed log.", LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // The export runs after signing and before the protocol and the source archive.
            if (settings.EspLanguageTabeSettings.CreateLanguageTable)
                try
                {
                    
                    ThreadingHelper.ShowLoadingbar("Creating language table export");
                    logHelper.AddLog("Creating language table export");
                    if (!LanguageTableHelper.ExportLanguageTable(settings, logHelper, out var operationResult))
                        return operationResult;
                    logHelper.AddLog("Successfuly created language table export",LogType.Success);
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog("Error creating language table. More in detailed log.", LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // A null ProtocolSettings counts as "not after post-build", so the protocol is
            // generated here. When GenerateProtocol is set, exactly one of this block and the one
            // after the post-build steps runs.
            if (settings.GenerateProtocol && settings.ProtocolSettings?.GenerateProtocolAfterPostBuild != true)
            {
                
                ThreadingHelper.ShowLoadingbar("Generating Protocol");
                logHelper.AddLog("Generating Protocol");
                var successful = true;
                OperationResult operationResult = null;
                TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                    successful = ProtocolHelper.GenerateProtocol(settings, logHelper, sourceFileInfos, buildUser, out operationResult));
                if (!successful) return operationResult;
                logHelper.AddLog("Protocol successfuly generated",LogType.Success);
            }
            
            // Archiving happens after compiling, so build output inside the solution folders is
            // included unless it matches an exclude pattern. The path is either the configured one
            // or the one picked in the dialog.
            if (settings.SourceCodeBackupSettings.ArchivateSourcecode)
            {
                ThreadingHelper.ShowLoadingbar("Archive Sourcecode");
                logHelper.AddLog("Archive Sourcecode");
                var successful = true;
                OperationResult operationResult = null;
                TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                    successful = ArchivateSourceCode(settings, logHelper, actualZipSourcesPath, out operationResult));
                if (!successful) return operationResult;
                logHelper.AddLog($"Successfuly ziped Sources to {actualZipSourcesPath}",LogType.Success);
            }

            // The nuspec gets settings.VersionFromVersionPath, which can be null when the
            // versioning file was never found.
            if (settings.NuspecGenerationSettings.NuspecGenerationEnabled && settings.NuspecGenerationSettings.GenerateNuspec)
                try
                {
                    if (!NuspecGenerationHelper.GenerateNuspec(settings, settings.VersionFromVersionPath, logHelper, out var operationResult)) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error Generating Nuspec:\n\n{e.Message}. More in detailed log.", LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // Publication comes after the nuspec step, so packages can be built from the generated
            // nuspec files.
            if (settings.NugetPublicationEnabled && settings.PublishNugetPackages)
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = PublishNuget(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error Publishing Nuget:\n\n{e.Message}. More in detailed log.", LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }
            // Squirrel publication runs after NuGet publication and is gated by its own pair of
            // flags.
            if (settings.SquirrelPublicationEnabled && settings.PublishSquirrel)
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = PublishSquirrel(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error Publishing Squirrel:\n\n{e.Message}. More in detailed log.", LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }
            // Post-build signing runs after both publications and before the post-build copy and
            // zip steps.
            if (settings.SigningSettings.SingingEnabled && settings.SigningSettings.PostBuildSignFiles)
                try
                {
                    if (!SigningHelper.Sign(settings, SigningTime.PostBuild, logHelper, out var operationResult))
                        return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error signing files:\n\n{e.Message}. More in detailed log.", LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // Only copy operations not marked IsPostZipOperation run here. The rest wait until the
            // post-build zips exist.
            if (settings.CopyAndZipSettings?.PostBuildEnabled==true)
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = ExecutePostBuildCopyOperations(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog(
                        $"Error executing post build copy operations:\n\n{e.Message}. More in detailed log.",
                        LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // Post-build zips run between the two post-build copy passes.
            if (settings.CopyAndZipSettings?.PostBuildEnabled==true)
                try
                {
                    var successful = true;
                    OperationResult operationResult = null;
                    TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                        successful = ExecutePostBuildZipOperations(settings, logHelper, out operationResult));
                    if (!successful) return operationResult;
                }
                catch (Exception e)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Error zipping post build files:\n\n{e.Message}. More in detailed log.",
                        LogType.Error);
                    logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                    return new OperationResult(e, false);
                }

            // The post-zip copy pass can pick up archives written by the post-build zip step
            // above.
            if (settings.CopyAndZipSettings?.PostBuildEnabled==true)
            try
            {
                var successful = true;
                OperationResult operationResult = null;
                TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                    successful = ExecutePostBuildPostZipCopyOperations(settings, logHelper, out operationResult));
                if (!successful) return operationResult;
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error executing post build (Post zip) copy operations:\n\n{e.Message}. More in detailed log.", LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                return new OperationResult(e, false);
            }
            // Post-build shell commands are the last step that can fail before the late protocol.
            if (settings.ShellExecutionSettings?.PostBuildEnabled==true)
            try
            {
                var successful = true;
                OperationResult operationResult = null;
                TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                    successful = ExecutePostBuildShellExecute(settings, logHelper, out operationResult));
                if (!successful) return operationResult;
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error executing pre build shell execute operations:\n\n{e.Message}. More in detailed log.", LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                return new OperationResult(e, false);
            }
            

            // The late protocol is generated only when GenerateProtocolAfterPostBuild is
            // explicitly true. It gets the same sourceFileInfos and buildUser as the early
            // variant.
            if (settings.GenerateProtocol && settings.ProtocolSettings?.GenerateProtocolAfterPostBuild == true)
            {

                ThreadingHelper.ShowLoadingbar("Generating Protocol");
                logHelper.AddLog("Generating Protocol");
                var successful = true;
                OperationResult operationResult = null;
                TaskFactoryExtensions.ExecuteAndWaitNonBlocking(Task.Factory, () =>
                    successful = ProtocolHelper.GenerateProtocol(settings, logHelper, sourceFileInfos, buildUser, out operationResult));
                if (!successful) return operationResult;
                logHelper.AddLog("Protocol successfuly generated", LogType.Success);
            }

            // Hides the loading bar once at the end, covering steps that left it visible.
            ThreadingHelper.HideLoadingbar(true);

            // Even on success this can be null, when pathForVersioning was blank or its file never
            // existed.
            version = settings.VersionFromVersionPath;
            // A parameterless OperationResult is what every step in this class returns on success.
            return new OperationResult();
        }

        /// <summary>
        /// Wrapper for the pre-build zip list. It catches everything itself, so failures come back
        /// as false with a result, and the catch around its call in Build seldom fires.
        /// </summary>
        private static bool ExecutePreBuildZipOperations(Settings settings, LogHelper logHelper,
            out OperationResult operationResult)
        {
            try
            {
                // Passes the operation list, the enabled groups and whether uncategorized
                // operations run. With a null settings object, the ?. operators pass null and
                // false.
                CopyZipOperationHelper.ExecuteZipOperations(settings, logHelper, settings?.CopyAndZipSettings?.PreBuildZipOperations,settings?.EnabledPreBuildZipGroups,settings?.UncategorizedPrebuildZip == true);
                
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error zipping pre build files:\n\n{e.Message}. More in detailed log.", LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }
            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Same wrapper shape as the zip variant, but for the pre-build copy list and copy groups.
        /// </summary>
        private static bool ExecutePreBuildCopyOperations(Settings settings, LogHelper logHelper,
            out OperationResult operationResult)
        {
            try
            {
                // The full pre-build copy list is passed. Unlike post-build copies, there is no
                // post-zip split for these.
                CopyZipOperationHelper.ExecuteCopyOperations(settings, logHelper, settings?.CopyAndZipSettings?.PreBuildCopyOperations,settings?.EnabledPreBuildCopyGroups,settings?.UncategorizedPrebuildCopy == true);
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error executing pre build copy operations:\n\n{e.Message}. More in detailed log.",
                    LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }
            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Wraps the pre-build shell executions, with the same catch-and-report shape as the copy
        /// and zip wrappers.
        /// </summary>
        private static bool ExecutePreBuildShellExecute(Settings settings, LogHelper logHelper, out OperationResult operationResult)
        {
            try
            {
                // The enabled groups and the uncategorized flag decide which of the listed
                // executions actually run.
                ShellExecutionHelper.Execute(settings, logHelper, settings?.ShellExecutionSettings?.PreBuildExecutions, settings?.EnabledPreBuildShellExecuteGroups,settings?.UncategorizedPrebuildShellExecute == true);
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog(
                    $"Error executing pre build shell execute operations:\n\n{e.Message}. More in detailed log.",
                    LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Fetches the latest sources with TF.exe for each active solution that has GetSourcecode
        /// set.
        /// </summary>
        private static bool LoadSourceCode(Settings settings, LogHelper logHelper, out OperationResult operationResult)
        {
            // Solutions are handled one at a time. A failure or a declined prompt stops the loop,
            // and folders already fetched stay as they are.
            foreach (var solution in settings.Solutions.Where(x => x.Active && x.GetSourcecode))
            {
                // Holds the exit code of the last attempt for this solution. Zero means some
                // attempt succeeded.
                var exitCode = 0;
                ThreadingHelper.ShowLoadingbar($"Loading Sourcecode from TFS for {solution.Name}");
                logHelper.AddLog($"Loading Sourcecode from TFS for {solution.Name}");
                // Uses the per-settings TF folder when EnableCustomTfPath is set, otherwise the
                // system one. Wildcards are resolved and "TF.exe" is appended, and this is checked
                // again for every solution.
                var tfPath = Path.Combine(
                    ReplacementHelper.ReplaceWildcards(
                        settings.EnableCustomTfPath ? settings.TfPath : SettingsHelper.SystemSettings.TfPath, settings),
                    "TF.exe");
                // A missing TF.exe ends the whole fetch at once, without trying the remaining
                // solutions.
                if (!File.Exists(tfPath))
                {
                    operationResult = new OperationResult(false,
                        "TF.exe not found, please check Settings and SystemSettings");
                    return false;
                }

                // CleanRestore empties the solution folder before the get, so the fetch starts
                // from an empty folder.
                if (solution.CleanRestore)
                {
                    var wipeDir = ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings);
                    logHelper.AddLog($"Wiping directory: {wipeDir}");
                    // ClearDirectory also creates the folder when it does not exist yet, which
                    // gives TF.exe a working directory.
                    var clearResult = ClearDirectory(wipeDir);
                    if (!clearResult.Successful)
                    {
                        logHelper.AddLog($"Wiping directory: {wipeDir}");
                        operationResult = clearResult;
                        return false;
                    }
                }

                // Up to three attempts per solution. The loop leaves early on the first exit code
                // 0.
                for (var i = 0; i < 3; i++)
                {
                    // A non-empty per-solution parameter string replaces the system default
                    // entirely; the two are not combined.
                    var tfArguments = string.IsNullOrEmpty(solution.TfExcecuteParemeters)
                        ? SettingsHelper.SystemSettings.TfExcecuteParemeters
                        : solution.TfExcecuteParemeters;
                    // With the using declaration, the process is disposed at the end of each loop
                    // iteration. For a solution path C:\src\App and parameters "/recursive", the
                    // arguments become: get /recursive "C:\src\App".
                    using var process = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = tfPath,
                            Arguments = $"get {tfArguments} \"{ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings)}\"",
                            WorkingDirectory = ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings),
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            CreateNoWindow = true,
                            LoadUserProfile = true
                        }
                    };
                    // Standard output is logged as detail. Standard error is not redirected, so the
                    // ErrorDataReceived handler never fires.
                    process.OutputDataReceived += (sender, args) => { logHelper.AddLog(args.Data, LogType.InformationDetail); };
                    process.ErrorDataReceived += (sender, args) => { logHelper.AddLog(args.Data, LogType.Warning); };
                    // Logs the full command line as detail before the process starts.
                    logHelper.AddLog(process?.StartInfo?.ToExecutionString("Loading Sourcecode"), LogType.InformationDetail);
                    process.Start();
                    // Asynchronous reading must begin after Start and before waiting, so output
                    // lines reach the handler while TF.exe runs.
                    process.BeginOutputReadLine();
                    // Waits with no timeout, so a hanging TF.exe blocks this step.
                    process.WaitForExit();
                    if (process.ExitCode == 0)
                    {
                        exitCode = 0;
                        break;
                    }
                    // Keeps the failing code, so after three failed attempts the third attempt's
                    // code is reported.
                    exitCode = process.ExitCode;
                    logHelper.AddLog(
                        $"Exit code from TF.exe was not 0 for Solution {solution.Name}. ({process.ExitCode}) starting retry {i + 1}", LogType.Warning);
                    // Close is called only on failed attempts. The successful attempt breaks out
                    // before reaching it and is released when the loop body ends.
                    process.Close();
                }

                // Reached with a non-zero code only after all three attempts failed.
                if (exitCode != 0)
                {
                    logHelper.AddLog(
                        $"Final Exit code from TF.exe was not 0 for Solution {solution.Name}. ({exitCode})", LogType.Warning);
                    // With IgnoreTfsWarnings set, the failure is only logged and the next solution
                    // is fetched. Otherwise the user is asked, and only Yes continues.
                    if (!settings.IgnoreTfsWarnings)
                    {
                        ThreadingHelper.HideLoadingbar(true);
                        if (ThreadingHelper.ShowDxMessageBox(
                                $"Exit code from TF.exe war not 0 for Solution {solution.Name}. ({exitCode}). Do you wish to cuntinue?",
                                "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                        {
                            operationResult = new OperationResult(false, "Getting sourcecode not successful");
                            return false;
                        }
                    }
                }

                // Also logged when the user chose to continue after a failed get.
                logHelper.AddLog($"Successfuly got source code for {solution.Name}",LogType.Success);
            }

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Restores NuGet packages for a single solution. Build calls it once per qualifying
        /// solution.
        /// </summary>
        private static bool RestoreNugetFiles(Settings settings, LogHelper logHelper, Solution solution, out OperationResult operationResult)
        {
            var exitCode = 0;
            ThreadingHelper.ShowLoadingbar($"Restoring Nugets for {solution.Name}");
            logHelper.AddLog($"Restoring Nugets for {solution.Name}");
            // nuget.exe in the configured CLI folder is used when enabled. Otherwise the one in the
            // NugetCLI folder next to the executable is used. If that cannot run, nuget.exe is
            // tried from PATH.
            var nugetPath = settings.NugetCliPathEnabled
                ? Path.Combine(ReplacementHelper.ReplaceWildcards(settings.NugetCliPath, settings), "nuget.exe")
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NugetCLI", "nuget.exe");
            // CanRunProgram starts nuget.exe with no arguments and needs exit code 0, so the check
            // itself runs the program once.
            if (!CanRunProgram(nugetPath))
            {
                // A bare file name is looked up by the operating system, which is how the PATH
                // fallback works.
                nugetPath = "nuget.exe";
                if (!CanRunProgram(nugetPath))
                {
                    operationResult = new OperationResult(false, "Nuget CLI could not be found, build cannot continue");
                    return false;
                }
            }

            // Three attempts, like the TF.exe fetch. The first exit code 0 ends the loop.
            for (var i = 0; i < 3; i++)
            {
                // A non-empty per-solution argument string replaces the system default.
                var nugetArgument = string.IsNullOrEmpty(solution.NugetCliArguments)
                    ? SettingsHelper.SystemSettings.NugetCliArguments
                    : solution.NugetCliArguments;
                // Restores against the resolved .sln file, with the solution folder as working
                // directory. For example, arguments "-NonInteractive" give: restore
                // -NonInteractive "C:\src\App\App.sln".
                using var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = nugetPath,
                        Arguments = $"restore {nugetArgument} \"{ReplacementHelper.ReplaceWildcards(solution.SlnCompletePath, settings)}\"",
                        WorkingDirectory = ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings),
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                        LoadUserProfile = true
                    }
                };

                // Standard output goes to the detailed log line by line while the restore runs.
                process.OutputDataReceived += (sender, args) => { logHelper.AddLog(args.Data, LogType.InformationDetail); };

                process.ErrorDataReceived += (sender, args) => { logHelper.AddLog(args.Data,LogType.Warning); };

                // The command is logged before the start, so it appears even if the start throws.
                logHelper.AddLog(
                    $"Executing Nuget Restore with command: \"{process.StartInfo.FileName}\" {process.StartInfo.Arguments}", LogType.InformationDetail);
                process.Start();
                process.BeginOutputReadLine();
                process.WaitForExit();
                if (process.ExitCode == 0)
                {
                    exitCode = 0;
                    break;
                }
                exitCode = process.ExitCode;
                logHelper.AddLog(
                    $"Exit code from Nuget.exe war not for Solution {solution.Name}. ({process.ExitCode}) starting retry {i + 1}",LogType.Warning);
                process.Close();
            }


            // Unlike the TF.exe fetch, there is no ignore setting here: after three failures the
            // user is always asked whether to continue.
            if (exitCode != 0)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Final Exit code from Nuget.exe was not 0 for Solution {solution.Name}. ({exitCode})",LogType.Warning);
                if (ThreadingHelper.ShowDxMessageBox(
                        $"Exit code from Nuget.exe was not 0 for Solution {solution.Name}. ({exitCode}). Do you wish to cuntinue?",
                        title: "Warning", button: MessageBoxButton.YesNo,
                        image: MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    operationResult = new OperationResult(false, "Getting nuget packages not successful");
                    return false;
                }
            }

            // Also logged when the user accepted a failed restore.
            logHelper.AddLog($"Successfuly restored Nugets for {solution.Name}",LogType.Success);
            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Compiles one solution with msbuild.exe. The do-while always makes at least one attempt,
        /// and the total number of attempts is CompileRetries clamped to 1..10.
        /// </summary>
        private static bool Build(Settings settings, LogHelper logHelper, Solution solution, out OperationResult operationResult)
        {
            // Counts attempts starting at 1. It is increased after each attempt and compared
            // against the clamped retry count.
            var i = 1;
            var exitCode = 0;
            do
            {
                var message = "Building solution " + solution.Name;
                // From the second attempt on, the message gets a suffix, such as "Building
                // solution App 2. try".
                if (i != 1)
                    message += $" {i}. try";
                ThreadingHelper.ShowLoadingbar(message);
                logHelper.AddLog(message);
                // Uses the custom msbuild folder when EnableCustomMsBuildPath is set, otherwise
                // the system one, and appends "msbuild.exe". The path is rebuilt on every attempt.
                var msBuildPath=Path.Combine(
                    ReplacementHelper.ReplaceWildcards(
                        settings.EnableCustomMsBuildPath ? settings.MsBuildPath : SettingsHelper.SystemSettings.MsBuildPath, settings),
                    "msbuild.exe");
                // The quoted .sln path is followed by BuildConfiguration exactly as stored, so
                // that value must already be valid msbuild command-line text.
                var arguments = $"\"{ReplacementHelper.ReplaceWildcards(solution.SlnCompletePath, settings)}\" {solution.BuildConfiguration}";
                // A missing msbuild.exe returns before any attempt is counted, so it is never
                // retried.
                if (!File.Exists(msBuildPath))
                {
                    operationResult = new OperationResult(false,
                        "msbuild.exe not found, please check Settings and SystemSettings");
                    return false;
                }
                
                logHelper.AddLog($"MSBuild call:{msBuildPath} {arguments}", LogType.InformationDetail);
                // Not in a using statement; the Close call after the exit code is read releases
                // it.
                var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = msBuildPath,
                        Arguments = arguments,
                        WorkingDirectory = ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings),
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                        LoadUserProfile = true
                    }
                };
                process.OutputDataReceived += (sender, args) => { logHelper.AddLog(args.Data, LogType.InformationDetail); };
                process.ErrorDataReceived += (sender, args) => { logHelper.AddLog(args.Data, LogType.Warning); };
                process.Start();
                process.BeginOutputReadLine();
                // Waits with no timeout for msbuild to finish.
                process.WaitForExit();
                i++;
                // The exit code is read before Close, since it cannot be read after the process
                // has been closed.
                exitCode = process.ExitCode;
                process.Close();
            } while (i <= (solution.CompileRetries.LimitToRange(1, 10)) && exitCode != 0);

            // A build that still fails after the last attempt ends the run. There is no prompt to
            // continue here.
            if (exitCode != 0)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog("Building not successful for " + solution.Name + ". Build cannot continue.", LogType.Warning);
                operationResult = new OperationResult(false, "Building not successful for " + solution.Name);
                return false;
            }

            logHelper.AddLog("Building " + solution.Name + " successful",LogType.Success);
            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Clamps a nullable int into the range. Null returns 1, whatever the minimum is. Examples
        /// with (1, 10): null gives 1, 0 gives 1, 15 gives 10, and 4 gives 4.
        /// </summary>
        private static int LimitToRange(this int? value, int inclusiveMinimum, int inclusiveMaximum)
        {
            if (!value.HasValue) return 1;

            if (value < inclusiveMinimum) return inclusiveMinimum;

            if (value > inclusiveMaximum) return inclusiveMaximum;

            return value.Value;
        }

        /// <summary>
        /// Zips the folders of all solutions marked BackupSourcecode into one archive at
        /// actualZipSourcesPath, then removes excluded entries before saving.
        /// </summary>
        private static bool ArchivateSourceCode(Settings settings, LogHelper logHelper, string actualZipSourcesPath, out OperationResult operationResult)
        {
            try
            {
                // The archive object is created before the path checks. The using block disposes
                // it on every return path.
                using (var zipSoures = new ZipFile())
                {
                    // A blank path, whether from the configured defaults or from a dialog, is
                    // rejected before anything is written.
                    if (string.IsNullOrWhiteSpace(actualZipSourcesPath))
                    {
                        operationResult = new OperationResult(false, "Zip Sources destination is nunn");
                        return false;
                    }

                    // GetDirectoryName returns null for a root such as "C:\", which is rejected.
                    // For a bare "src.zip" it returns an empty string, which passes, and the
                    // archive is saved relative to the current directory.
                    var destinationDirectory = Path.GetDirectoryName(actualZipSourcesPath);
                    if (destinationDirectory == null)
                    {
                        operationResult = new OperationResult(false, "Error creating destination directory)");
                        return false;
                    }

                    // Creates the destination folder and its missing parents, so a new release
                    // folder works without preparation.
                    if (!string.IsNullOrEmpty(destinationDirectory) && !Directory.Exists(destinationDirectory)) Directory.CreateDirectory(destinationDirectory);

                    zipSoures.CompressionLevel = CompressionLevel.BestCompression;
                    // A password is applied only when one is configured and non-blank. Otherwise
                    // the archive is unprotected.
                    if (!string.IsNullOrWhiteSpace(settings.SourceCodeBackupSettings.ZipSourcesPassword))
                        zipSoures.Password = settings.SourceCodeBackupSettings.ZipSourcesPassword;

                    // Only BackupSourcecode is checked here, not Active, so inactive solutions
                    // marked for backup are archived too. Each folder goes under an entry folder
                    // named after its solution.
                    foreach (var solution in settings.Solutions.Where(x => x.BackupSourcecode))
                        zipSoures.AddDirectory(ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings), solution.Name);

                    // Excludes are applied in two passes over the entries already added, so the
                    // archive is first filled with everything and then trimmed.
                    if (settings.SourceCodeBackupSettings?.ZipSourceCodeExcludes?.Any() == true)
                    {
                        // Patterns that do not start with "*." match as case-insensitive
                        // substrings anywhere in the entry path. For example, "obj" removes
                        // "App/obj/a.dll" and also "App/objects.cs".
                        zipSoures.RemoveEntries(zipSoures.Entries.Where(x => settings.SourceCodeBackupSettings.ZipSourceCodeExcludes.Where(y => !y.StartsWith("*.")).Any(y => x.FileName.ToLowerInvariant().Contains(y.ToLowerInvariant()))).ToList());
                        // Patterns starting with "*." have every "*" removed and are matched
                        // case-insensitively as a suffix. For example, "*.pdb" becomes ".pdb" and
                        // removes "App/bin/a.PDB".
                        zipSoures.RemoveEntries(zipSoures.Entries.Where(x => settings.SourceCodeBackupSettings.ZipSourceCodeExcludes.Where(y => y.StartsWith("*.")).Any(y => x.FileName.ToLowerInvariant().EndsWith(y.Replace("*", "").ToLowerInvariant()))).ToList());
                    }

                    // Registered before Save, so progress is reported while entries are written.
                    // Fifty of two hundred entries saved shows 25 percent.
                    zipSoures.SaveProgress += (sender, args) =>
                    {
                        if (args.EventType == ZipProgressEventType.Saving_BeforeWriteEntry)
                            ThreadingHelper.ShowLoadingbar($"Archiving sourcecode - {args.EntriesSaved} of {args.EntriesTotal}", (int)((double)args.EntriesSaved / args.EntriesTotal * 100));
                    };

                    // Writes the archive, and overwrites the target if a file of that name exists.
                    zipSoures.Save(actualZipSourcesPath);
                }
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error ziping files:\n\n{e.Message}. More in detailed log.", LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Publishes every entry in NugetPublications in order, with no active filter. The first
        /// failing publication stops the loop and its own result is returned.
        /// </summary>
        private static bool PublishNuget(Settings settings, LogHelper logHelper, out OperationResult operationResult)
        {
            try
            {
                foreach (var publication in settings.NugetPublications)
                {
                    // NugetHelper reports failure through the returned result rather than by
                    // throwing. Thrown exceptions are handled by the catch below.
                    var opResult = NugetHelper.PublishNuget(publication, logHelper, settings);
                    if (!opResult.Successful)
                    {
                        logHelper.AddLog($"Error Publishing Nuget:\n\n{opResult.ShortMessage}. More in detailed log.", LogType.Error);
                        logHelper.AddLog($"{opResult.ShortMessage}\n{opResult.DetailedMessage}", LogType.Error);
                        operationResult = opResult;
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error Publishing Nuget:\n\n{e.Message}. More in detailed log.", LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Publishes the single SquirrelPublicationSetting. A failed result is logged and returned
        /// as is.
        /// </summary>
        private static bool PublishSquirrel(Settings settings, LogHelper logHelper, out OperationResult operationResult)
        {
            try
            {
                var opResult = SquirrelHelper.PublishSquirrel(settings.SquirrelPublicationSetting, settings, logHelper);
                if (!opResult.Successful)
                {
                    logHelper.AddLog($"Error Publishing Nuget:\n\n{opResult.ShortMessage}. More in detailed log.",
                        LogType.Error);
                    logHelper.AddLog($"{opResult.ShortMessage}\n{opResult.DetailedMessage}", LogType.Error);
                    operationResult = opResult;
                    return false;
                }
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error Publishing Squirrel:\n\n{e.Message}. More in detailed log.", LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Runs only the post-build copies that are not marked IsPostZipOperation. With a null
        /// list, the ?. chain passes null on to the copy helper.
        /// </summary>
        private static bool ExecutePostBuildCopyOperations(Settings settings, LogHelper logHelper,
            out OperationResult operationResult)
        {
            try
            {
                // The filtered list shares its enabled groups and uncategorized flag with the
                // post-zip copy pass.
                CopyZipOperationHelper.ExecuteCopyOperations(settings, logHelper, settings?.CopyAndZipSettings?.PostBuildCopyOperations?.Where(x=>!x.IsPostZipOperation)?.ToList(), settings?.EnabledPostBuildCopyGroups, settings?.UncategorizedPostbuildCopy == true);
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog(
                    $"Error executing post build copy operations:\n\n{e.Message}. More in detailed log.",
                    LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Runs the whole post-build zip list. The copies split out as post-zip run after this
        /// step.
        /// </summary>
        private static bool ExecutePostBuildZipOperations(Settings settings, LogHelper logHelper, out OperationResult operationResult)
        {
            try
            {
                CopyZipOperationHelper.ExecuteZipOperations(settings, logHelper, settings?.CopyAndZipSettings?.PostBuildZipOperations, settings?.EnabledPostBuildZipGroups,settings?.UncategorizedPostbuildZip == true);
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error zipping post build files:\n\n{e.Message}. More in detailed log.", LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Runs only the copies marked IsPostZipOperation. It is the one wrapper here that also
        /// hides the loading bar on success.
        /// </summary>
        private static bool ExecutePostBuildPostZipCopyOperations(Settings settings, LogHelper logHelper,
            out OperationResult operationResult)
        {
            try
            {
                // Same groups and uncategorized flag as the first post-build copy pass, but with
                // the opposite IsPostZipOperation filter, so every post-build copy runs in exactly
                // one of the two passes.
                CopyZipOperationHelper.ExecuteCopyOperations(settings, logHelper, settings?.CopyAndZipSettings?.PostBuildCopyOperations?.Where(x => x.IsPostZipOperation)?.ToList(), settings?.EnabledPostBuildCopyGroups, settings?.UncategorizedPostbuildCopy == true);
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog(
                    $"Error executing post build (Post zip) copy operations:\n\n{e.Message}. More in detailed log.",
                    LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }

            operationResult = new OperationResult();
            ThreadingHelper.HideLoadingbar(true);
            return true;
        }

        /// <summary>
        /// Runs the post-build shell executions with their own enabled groups and uncategorized
        /// flag.
        /// </summary>
        private static bool ExecutePostBuildShellExecute(Settings settings, LogHelper logHelper, out OperationResult operationResult)
        {
            try
            {
                ShellExecutionHelper.Execute(settings, logHelper, settings?.ShellExecutionSettings?.PostBuildExecutions, settings?.EnabledPostBuildShellExecuteGroups, settings?.UncategorizedPostbuildShellExecute == true);
            }
            catch (Exception e)
            {
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog(
                    $"Error executing pre build shell execute operations:\n\n{e.Message}. More in detailed log.",
                    LogType.Error);
                logHelper.AddLog(e.GetAllExceptionmessages() ?? "", LogType.Error);
                operationResult = new OperationResult(e, false);
                return false;
            }

            operationResult = new OperationResult();
            return true;
        }

        /// <summary>
        /// Tests whether a program can be started by running it once with no arguments. Only exit
        /// code 0 counts as usable.
        /// </summary>
        private static bool CanRunProgram(string program)
        {
            // Standard output is redirected, and it must then be read, which happens right after
            // the start below.
            using var p = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = program,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    LoadUserProfile = true
                }
            };

            try
            {
                // A start failure, such as a file that cannot be found, throws and is turned into
                // false by the catch.
                p.Start();
                // The output is read to its end, so a long help text cannot fill the pipe and
                // block the program before it exits.
                p.StandardOutput.ReadToEnd();
                // Waits with no timeout, so a program that waits for input would block this check.
                p.WaitForExit();
                return p.ExitCode == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Empties a folder but keeps the folder itself, and creates it when it is missing. Any
        /// exception becomes a failed result, and the folder may then be only partly emptied.
        /// </summary>
        private static OperationResult ClearDirectory(string path)
        {
            try
            {
                // A missing folder counts as already clean. Creating it here gives the following
                // source fetch a working directory.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    return new OperationResult();
                }

                var di = new DirectoryInfo(path);

                // Top-level files are deleted first, then each subfolder is deleted recursively
                // with its contents.
                di.GetFiles().ForEach(x => x.Delete());
                di.GetDirectories().ForEach(x => x.Delete(true));
                return new OperationResult();
            }
            catch (Exception e)
            {
                return new OperationResult(e, false);
            }
        }
    }
}
