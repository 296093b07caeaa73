/*
 * Builds a NuGet package from a nuspec with nuget.exe and then turns it into a Squirrel release
 * with Squirrel.exe, logging each step through the given LogHelper. The package version comes from
 * one of three sources, chosen by the increment type: the product version of a file, the highest
 * version among the packages already in the packages folder with its build number raised by one,
 * or a dialog shown on the UI thread. Configured paths pass through
 * ReplacementHelper.ReplaceWildcards before use. ThreadingHelper shows the loading bar at the
 * start and hides it before the nuget and Squirrel failure returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using EAS.DevExpressGenericDialogs.Model;
using EasDataTransfer.DTO.Common;
using Releaser.Model.Settings;

namespace Releaser.Helper
{
    public static class SquirrelHelper
    {
        /// <summary>
        /// Steps run in a fixed order: find the version, pack with nuget.exe, then releasify with
        /// Squirrel.exe, which is given the .nupkg path built from that same version. It returns a
        /// failed OperationResult early when no version is found, or when the user stops after
        /// nuget.exe exits with a nonzero code.
        /// </summary>
        public static OperationResult PublishSquirrel(SquirrelPublicationSetting settingsSquirrel, Settings settings, LogHelper logHelper)
        {
            // The same text labels the loading bar here and again after the version dialog, and is
            // then replaced by the error message when no version is found.
            string operation = "Publishing Squirrel";
            ThreadingHelper.ShowLoadingbar(operation);
            logHelper.AddLog(operation, LogType.Information);

            //User input or local file === > version
            Version version = null;
            if (settingsSquirrel.IncrementType == SqirrelVersionIncrementType.UseAssemblyVersion)
            {
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(ReplacementHelper.ReplaceWildcards(settingsSquirrel.FileForVersionManagement, settings));
                // new Version throws if ProductVersion is null or not a plain dotted number; a
                // suffix such as "-beta" or "+sha" is cut off first.
                version = new Version(fileVersionInfo.ProductVersion.Split('-', '+')[0]);
            }

            // This folder is scanned for existing packages, receives the nuget output and is
            // passed to Squirrel as its packages directory.
            string packagesPath = ReplacementHelper.ReplaceWildcards(settingsSquirrel.PathToNugetFiles, settings);

            if (settingsSquirrel.IncrementType == SqirrelVersionIncrementType.AutoIncrementBuild)
            {
                // Contains checks the whole path, and then Name plus a dot is stripped from the
                // file name. With Name "App", "App.1.9.0.nupkg" and "App.1.10.0.nupkg" give 1.9.0
                // and 1.10.0. Entries that do not parse become null and are dropped. Version
                // ordering puts 1.10.0 last, so it is the maximum.
                Version nugetVersionMax = Directory.GetFiles(Path.Combine(packagesPath))
                    .Where(x => x.Contains(settingsSquirrel.Name))
                    .Select(x => Path.GetFileNameWithoutExtension(x).Replace(settingsSquirrel.Name + ".", ""))
                    .Select(x =>
                    {
                        Version.TryParse(x, out Version parsedVersion);
                        return parsedVersion;
                    })
                    .Where(x => x != null)
                    .OrderBy(x => x)
                    .LastOrDefault();

                // If no file yields a version, version stays null and the method fails at the null
                // check below.
                if (nugetVersionMax != null)
                {
                    version = new Version(nugetVersionMax.Major, nugetVersionMax.Minor, nugetVersionMax.Build + 1);
                }
            }

            if (settingsSquirrel.IncrementType == SqirrelVersionIncrementType.Ask)
            {
                // The bar is hidden and the main window re-enabled so the dialog can be used.
                ThreadingHelper.HideLoadingbar(true);
                // Invoke blocks until the dialog closes, so version is set before the null check.
                // If the dispatcher is null, nothing runs and version stays null.
                Application.Current.Dispatcher?.Invoke(() =>
                {
                    FormDialog dialog = new FormDialog("Nuget Version", "Please enter the Nuget Version to be published (eg. 1.0.0)");
                    TextBoxFormElement textBox = dialog.AddTextbox("Version String", null, "eg. 1.0.0");
                    if (dialog.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // Cancel leaves version null, and so does text that is no version.
                        Version.TryParse(textBox.Text, out version);
                    }
                });
                ThreadingHelper.ShowLoadingbar(operation);
            }

            if (version == null)
            {
                operation = "No version could be determined, or input was aborted";
                logHelper.AddLog(operation, LogType.Error);
                return new OperationResult(false, operation, null, null);
            }

            // A version of two parts gets build 0, as ToString(3) below needs three.
            version = new Version(version.Major, version.Minor, Math.Max(version.Build, 0));

            // With Name "App" and version 1.10.1 this gives "App.1.10.1.nupkg". The name comes
            // from the settings, not from the nuspec, and Squirrel.exe is pointed at this path.
            string nugetFileName = $"{settingsSquirrel.Name}.{version.ToString(3)}.nupkg";
            string nugetFullPath = Path.Combine(packagesPath, nugetFileName);

            string packFolder = packagesPath.AddTrailingSlashes();

            if (!Directory.Exists(packFolder))
                Directory.CreateDirectory(packFolder);

            string nuspecFile = ReplacementHelper.ReplaceWildcards(settingsSquirrel.PathToNuspec, settings);
            // Uses the configured nuget CLI folder when it is enabled, otherwise a NugetCLI folder
            // beside the running application.
            string nugetCliFolder = settings.NugetCliPathEnabled ? ReplacementHelper.ReplaceWildcards(settings.NugetCliPath, settings) : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NugetCLI");

            XDocument nuspecDoc = XDocument.Load(nuspecFile);
            // Elements are matched by local name, so the nuspec namespace does not matter. A
            // missing src gives null, which File.Exists rejects. Relative src paths are checked
            // against the process's current directory. Only files last written on or before 1 Jan
            // 1990 are kept.
            List<string> nuspecFilesPath = GetElements(nuspecDoc, "file")
                .Select(x => x.Attribute("src"))
                .Select(x => x?.Value)
                .Distinct()
                .Where(File.Exists)
                .Where(x => File.GetLastWriteTime(x) <= new DateTime(1990, 1, 1))
                .ToList();

            // Only the timestamps of those files change. Their contents are packed as they are.
            nuspecFilesPath.ForEach(x => { File.SetLastWriteTime(x, DateTime.Now); });

            Process p = new Process();
            // -Version overrides the version inside the nuspec. The output folder loses its
            // trailing backslash because a backslash right before a closing quote would escape
            // that quote in Windows argument parsing.
            p.StartInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(nugetCliFolder.AddTrailingSlashes(), "nuget.exe"),
                Arguments = $"pack \"{nuspecFile}\" -Version {version?.ToString(3)} -OutputDirectory \"{packagesPath.TrimEnd('\\')}\" ",
                WorkingDirectory = packFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                LoadUserProfile = true
            };

            logHelper.AddLog($"Nuget command:\"{p?.StartInfo?.FileName}\" {p?.StartInfo?.Arguments}", LogType.InformationDetail);
            p.OutputDataReceived += (sender, args) => { logHelper.AddLog(args?.Data, LogType.InformationDetail); };
            p.ErrorDataReceived += (sender, args) => { logHelper.AddLog(args?.Data, LogType.Error); };
            // BeginOutputReadLine starts the OutputDataReceived events, and WaitForExit blocks
            // this thread until nuget.exe ends.
            p.Start();
            p.BeginOutputReadLine();
            p.WaitForExit();

            if (p.ExitCode != 0)
            {
                // Yes goes on to the Squirrel step. Any other answer stops here. ShowDxMessageBox
                // hides the bar during the prompt and shows it again afterwards.
                MessageBoxResult msgResult = ThreadingHelper.ShowDxMessageBox("Nuget.exe Result was not 0.\n\nDo you want to continue anyway?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.None);
                if (msgResult != MessageBoxResult.Yes)
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Exit code from Nuget.exe was not 0 when creating squirrel nuget. ({p.ExitCode})", LogType.Error);
                    return new OperationResult(false, "Publishing Squirrel was not successful", null, null);
                }
            }


            
            string releasesPath = ReplacementHelper.ReplaceWildcards(settingsSquirrel.PathToReleases, settings);
            // Paths are trimmed of trailing backslashes for the same quoting reason as the nuget
            // call. -g is added only when the gif setting is set and the file exists.
            string arguments = $"--releasify=\"{nugetFullPath}\" --releaseDir=\"{releasesPath.TrimEnd('\\')}\" --packagesDir=\"{packagesPath.TrimEnd('\\')}\" ";
            if (!string.IsNullOrWhiteSpace(settingsSquirrel.LoadingAnimationGif) && File.Exists(settingsSquirrel.LoadingAnimationGif))
            {
                arguments += $"-g \"{settingsSquirrel.LoadingAnimationGif}\"";
            }

            string pathToSquirrelExe = ReplacementHelper.ReplaceWildcards(settingsSquirrel.PathToSquirrelExe, settings);
            p = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(pathToSquirrelExe, "Squirrel.exe"),
                    Arguments = arguments,
                    WorkingDirectory = packagesPath,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    LoadUserProfile = true

                }
            };
            logHelper.AddLog($"Squirrel Command:\"{p?.StartInfo?.FileName}\" {arguments}", LogType.InformationDetail);
            p.OutputDataReceived += (sender, args) => { logHelper.AddLog(args?.Data, LogType.InformationDetail); };
            p.ErrorDataReceived += (sender, args) => { logHelper.AddLog(args?.Data, LogType.Error); };
            var logEntriesBeforeSquirrel = logHelper.LogEntries.Count;
            p.Start();
            p.BeginOutputReadLine();
            // Here both streams are redirected and read, so Squirrel's error lines arrive as Error
            // log entries.
            p.BeginErrorReadLine();
            p.WaitForExit();

            // Failure here depends on an Error entry from Squirrel's own error output, not on
            // entries written before this step.
            if (p?.ExitCode != 0)
            {
                // Some parameters for the Squirrel have not been understood propelry, this is normal. So Squirrel Errors do not throw
                // If there was really an error, then it should become visible somehow while executing.
                if (logHelper.LogEntries.Skip(logEntriesBeforeSquirrel).Any(x=>x.Type == LogType.Error))
                {
                    ThreadingHelper.HideLoadingbar(true);
                    logHelper.AddLog($"Exit code from Squirrel.exe was not 0 when creating squirrel nuget. ({p.ExitCode})", LogType.Error);
                    return new OperationResult(false, "Publishing Squirrel was not successful", null, null);
                }
            }
            
            logHelper.AddLog("Successfuly published Squirrel Release", LogType.Success);
            // Success returns an OperationResult built with no arguments, and the loading bar is
            // left as it is.
            return new OperationResult();
        }

        
        /// <summary>
        /// Walks every descendant node in document order and keeps elements whose local name equals
        /// elementName, compared case-sensitively.
        /// </summary>
        private static List<XElement> GetElements(XDocument doc, string elementName)
        {
            var result = new List<XElement>();
            foreach (XNode node in doc.DescendantNodes())
            {
                if (node is XElement element)
                {
                    if (element.Name.LocalName.Equals(elementName))
                    {
                        result.Add(element);
                    }
                }
            }
            return result;
        }
    }
}
