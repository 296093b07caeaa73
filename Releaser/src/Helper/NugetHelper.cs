/*
 * Publishes one NuGet package: it picks a version, runs nuget.exe to pack a nuspec and then push
 * the result, and reports the outcome as an OperationResult. The version comes from a DLL's
 * assembly version, from the feed's highest version plus one build, or from a dialog.
 * GetLatestNugetVersion reads the feed through the NuGet client libraries. Progress and nuget.exe
 * output go to the supplied LogHelper. A temp folder per package holds the .nupkg between the pack
 * and push steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DevExpress.Mvvm.Native;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using EasDataTransfer.DTO.Common;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;

namespace Releaser.Helper
{
    public static class NugetHelper
    {
        #region Methods

        /// <summary>
        /// Runs synchronously and blocks on the feed query, the dialog and both nuget.exe
        /// processes. It returns a failed result when the version check, the version input or a
        /// nuget.exe step fails.
        /// </summary>
        public static OperationResult PublishNuget(Model.Settings.NugetPublicationSetting nugetSetting, LogHelper logHelper, Model.Settings.Settings settings)
        {
            ThreadingHelper.ShowLoadingbar($"Publishing Nuget {nugetSetting.Name}");
            logHelper.AddLog($"Publishing Nuget {nugetSetting.Name}", LogType.Information);
            Version version = null;
            // A package not yet on the feed gives null, which becomes 0.0. Any DLL version then
            // passes the check, and auto-increment starts from there.
            Version lastNugetVersion = GetLatestNugetVersion(nugetSetting.NugetServerAdress, nugetSetting.Name) ?? new Version();

            if (nugetSetting.VersionIncrementType == Model.Settings.NugetVersionIncrementType.UseDllVersion)
            {
                // Only three parts are published, so only three are compared with the feed.
                version = new Version(AssemblyName.GetAssemblyName(ReplacementHelper.ReplaceWildcards(nugetSetting.PathToDllForVersioning, settings)).Version.ToString(3));

                if (!nugetSetting.DisableVersionIncrementCheck && version <= lastNugetVersion)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"The Nuget Version was not newer, than the already uploaded version. Please increment version! " +
                                     $"existing:{lastNugetVersion} new:{version}", LogType.Exclamation);

                    return new OperationResult(false, $"Publishing Nuget {nugetSetting.Name} was not successful. Version not incrementet: existing:{lastNugetVersion} new:{version}");
                }
            }

            if (nugetSetting.VersionIncrementType == Model.Settings.NugetVersionIncrementType.AutoIncrementBuild)
            {
                // Adds one to the build part of the feed's highest version, so 1.4.7 becomes
                // 1.4.8. With the 0.0 fallback, Build is -1, so the first published version is
                // 0.0.0.
                version = new Version(lastNugetVersion.Major, lastNugetVersion.Minor, lastNugetVersion.Build + 1);
            }

            // The dialog is also the fallback when no increment type set a version. Cancel leaves
            // version null, which ends at the check below.
            if (nugetSetting.VersionIncrementType == Model.Settings.NugetVersionIncrementType.Ask ||
                version == null)
            {
                var inputDialog = new FormDialog("Nuget Version", "Please enter the Nuget Version to be published (eg. 1.0.0)");
                var versionStringTextboxElement = inputDialog.AddTextbox("Version String", null, "eg. 1.0.0", null, 200);

                if (inputDialog.ShowDialog(System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
                {
                    // Text the Version constructor cannot parse, such as an empty box or "1",
                    // throws here instead of producing a failed result.
                    version = new Version(versionStringTextboxElement.Text);
                }
            }

            if (version == null)
            {
                var result = "No version could be determined, or input was aborted";
                logHelper.AddLog(result, LogType.Exclamation);
                return new OperationResult(false, result);
            }

            // A version of two parts gets build 0, as ToString(3) below needs three.
            version = new Version(version.Major, version.Minor, Math.Max(version.Build, 0));

            string nugetTempDirectory = Path.Combine(ReplacementHelper.ReplaceWildcards(SettingsHelper.NugetTempPath, settings), nugetSetting.Name);

            // The push path assumes pack names its output Name.version.nupkg, so the nuspec's id
            // must equal the setting's Name for the push to find the file.
            string nugetName = $"{nugetSetting.Name}.{version.ToString(3)}.nupkg";
            string nugetFilePath = Path.Combine(nugetTempDirectory, nugetName);
            string nugetCliPath = settings.NugetCliPathEnabled
                ? Path.Combine(ReplacementHelper.ReplaceWildcards(settings.NugetCliPath, settings), "nuget.exe")
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NugetCLI", "nuget.exe");

            Directory.CreateDirectory(nugetTempDirectory);
            // Emptying the folder means the file pushed can only come from this run's pack.
            new DirectoryInfo(nugetTempDirectory).GetFiles().ForEach(x => x.Delete());

            var nugetCommands = new Dictionary<string, string>();

            nugetCommands.Add("Packing Nuget", $"pack \"{ReplacementHelper.ReplaceWildcards(nugetSetting.NuspecPath, settings)}\" -Version {version.ToString(3)} -OutputDirectory \"{nugetTempDirectory}\" ");
            nugetCommands.Add("Publishing Nuget", $"push \"{nugetFilePath}\"   -Source  \"{nugetSetting.NugetServerAdress}\" -ApiKey \"{nugetSetting.PublishApiKey}\"  ");

            // Entries run in insertion order, pack before push, each as its own nuget.exe process
            // in the temp folder.
            foreach (var kv in nugetCommands)
            {
                using var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = nugetCliPath,
                        Arguments = kv.Value,
                        WorkingDirectory = nugetTempDirectory,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true, // we don't need a window
                        LoadUserProfile = true,
                    }
                };
                // The API key is replaced by *** so it does not appear in the logged command line.
                string loggedArguments = string.IsNullOrEmpty(nugetSetting.PublishApiKey)
                    ? process.StartInfo.Arguments
                    : process.StartInfo.Arguments.Replace(nugetSetting.PublishApiKey, "***");
                logHelper.AddLog($"Starting {kv.Key}: \"{process.StartInfo.FileName}\" {loggedArguments}", LogType.Standard);

                process.OutputDataReceived += (sender, args) => logHelper.AddLog(args.Data, LogType.Standard);
                process.ErrorDataReceived += (sender, args) => logHelper.AddLog(args.Data, LogType.Exclamation);

                // run the process
                process.Start();

                process.BeginOutputReadLine(); // to get the std output
                // The parameterless WaitForExit also waits until redirected output has been read,
                // so every output line is logged before the exit code is checked.
                process.WaitForExit(); // wait till its done

                // A non-zero exit code aborts, so a failed pack is not pushed.
                if (process.ExitCode != 0)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Exit code from Nuget.exe war not 0 when {kv.Key}. ({process.ExitCode})", LogType.Exclamation);

                    // Removes a package left by a successful pack when the push step fails.
                    if (File.Exists(nugetFilePath))
                        File.Delete(nugetFilePath);

                    return new OperationResult(false, $"Publishing Nuget {nugetSetting.Name} was not successful");
                }
            }

            // After a successful push the package file is removed, but the temp folder itself is
            // kept.
            if (File.Exists(nugetFilePath))
                File.Delete(nugetFilePath);

            logHelper.AddLog($"Successfuly published Nugets {nugetSetting.Name}", LogType.Success);

            return new OperationResult();
        }

        /// <summary>
        /// Returns the highest version of the package id on the feed, or null when the feed lists
        /// none. The async NuGet calls are blocked on with .Result.
        /// </summary>
        public static Version GetLatestNugetVersion(string nugetFeedAdress, string name)
        {
            ILogger        log  = NullLogger.Instance;
            CancellationToken cts  = CancellationToken.None;

            using var cache = new SourceCacheContext();
            var repository = GetRepository(nugetFeedAdress);
            var resource = repository.GetResourceAsync<FindPackageByIdResource>(cts).Result;


            var versions = resource.GetAllVersionsAsync(name,cache, log, cts).Result?.ToList();

            // Max over an empty list of reference-typed versions yields null rather than throwing.
            return versions?.Max(x => x.Version);
        }

        private static SourceRepository GetRepository(string nugetFeedAdress)
        {
            // Any address containing "v3", such as a path ending in /v3/index.json, uses the V3
            // protocol. All other addresses are treated as V2 feeds.
            if (!nugetFeedAdress.Contains("v3"))
                return Repository.Factory.GetCoreV2(new PackageSource(nugetFeedAdress));

            return Repository.Factory.GetCoreV3(nugetFeedAdress);
        }
        #endregion
    }
}
