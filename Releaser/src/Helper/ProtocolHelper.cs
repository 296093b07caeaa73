/*
 * Produces a release protocol for a build. Paths are resolved with ReplaceWildcards, and file
 * version data is gathered from the binaries folder when the caller passes none but a selected
 * section needs it. A BuildInfo object is filled once and feeds both the plain-text protocol and
 * the JSON. The text is written with sections picked by SelectedProtocolContent; then NuGet
 * versions may be added to the same BuildInfo before it is saved as JSON, so ReadNugetVersions
 * must run before the save or the JSON would lack the package list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AssemblyVersionChecker.Model;
using SingleFileInfo = AssemblyVersionChecker.Model.SingleFileInfo;
using EAS.DevExpressGenericDialogs.Helper;
using EasDataTransfer.DTO.Common;
using EasDataTransfer.DTO.Releaser;
using Releaser.Helper;
using Releaser.Model.Settings;
using Releaser.ViewModel;
using SerializeHelper;
using SerializeHelper.Model;
using FileInfo = EasDataTransfer.DTO.Releaser.FileInfo;

namespace Releaser.Helper
{
    public static class ProtocolHelper
    {
        /// <summary>
        /// Writes the text protocol and, when serialized content is selected, a JSON build info
        /// file. Returns false on a missing output path, a failed JSON save or any exception, with
        /// operationResult telling the failure.
        /// </summary>
        public static bool GenerateProtocol(Settings settings, LogHelper logHelper, List<SingleFileInfo> sourceFileInfos, string buildUser, out OperationResult operationResult)
        {
            try
            {
                // The out parameter must be set before any return, so a default result is assigned
                // first and replaced on each failure path.
                operationResult = new OperationResult();
                var protocolSettings = settings.ProtocolSettings;
                // ReplaceWildcards returns null for a blank setting, and Directory.Exists then
                // reports false, so a blank BinariesPath just skips the file gathering below.
                var buildPath = settings.BinariesPath.ReplaceWildcards(settings);
                var protocolDestinationFile = settings.ProtocolSettings.ProtocolDestinationPath.ReplaceWildcards(settings);
                // A build user given by the caller wins; otherwise the local domain and user name
                // are joined with a backslash.
                var username = buildUser ?? Environment.UserDomainName + "\\" + Environment.UserName;

                // Covers both an unset setting and one that ReplaceWildcards turned into null.
                if (string.IsNullOrWhiteSpace(protocolDestinationFile))
                {
                    logHelper.AddLog("Output path not set for protocol!", LogType.Error);
                    operationResult = new OperationResult(false, "Output path not set for protocol!");
                    return false;
                }

                // Files are gathered here only when the caller passed none and either the text
                // file list or the serialized build info needs them. The else further down pairs
                // with the Directory.Exists check, not with this if.
                if(sourceFileInfos == null)
                    if (protocolSettings.SelectedProtocolContent.Contains(ProtocolContent.SerializedBuildInfo) ||
                        protocolSettings.SelectedProtocolContent.Contains(ProtocolContent.FileVersions))
                    {
                        logHelper.AddLog("No Fileinfo was previously build, building it now..", LogType.Warning);
                        var destination = settings.VersionCompareSettings.AllFileVersionCompareDestinationPath.ReplaceWildcards(settings);
                        // Gathering runs when buildPath, where the files are read, exists; a missing
                        // compare destination only leaves the total at 0. Otherwise sourceFileInfos
                        // stays null and the file sections come out empty.
                        if (Directory.Exists(buildPath))
                        {
                            // Only the count of these DLLs is used, as the total handed to
                            // VersionHelper; an absent destination gives 0.
                            var destinationDllsFiles = !Directory.Exists(destination) ? new List<string>() : Directory.GetFiles(destination, "*.dll", SearchOption.AllDirectories).ToList();
                            // Running counter passed by reference into every GetModuleVersion
                            // call, starting at 1.
                            var currentfile = 1;
                            // Only .exe and .dll are kept, whatever the case of the extension. The
                            // count of destination DLLs is passed as the total, and null results
                            // from VersionHelper are dropped.
                            sourceFileInfos = Directory.GetFiles(buildPath, "*.*", SearchOption.AllDirectories).Where(x => new[] {".exe", ".dll"}.Contains(Path.GetExtension(x).ToLowerInvariant())).Select(x => VersionHelper.GetModuleVersion(x, ref currentfile, destinationDllsFiles.Count, SingleFileType.Source)).Where(x => x != null).ToList();
                        }
                        else    
                            logHelper.AddLog("Build path not found for gathering data for SerializedBuildInfo", LogType.Critical);
                    }

                // Built in every case, since the text sections read their values from it too.
                // Files stays null when there is no file data, and each file entry gets its own
                // timestamp at mapping time.
                var buildInfo = new BuildInfo(){
                    Created = DateTime.Now,
                    Name = settings.Projectname,
                    ReleaserConfiguration = $"Releaser {Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString(3)} - {SettingsHelper.SelectedProfile?.Name}",
                    Version = settings.VersionFromVersionPath?.ToString(),
                    WindowsUser = username,
                    WorkstationName = Environment.MachineName,
                    Files = sourceFileInfos?.Select(x=> new FileInfo(){
                        Created = DateTime.Now,
                        FileVersion = x.FileVersion?.ToString(),
                        Filename = x.Filename,
                        FileHash = x.FileHash
                    }).ToList()
                };

                // The header is always written; sections follow in this fixed order whatever the
                // order in SelectedProtocolContent, joined with "\n" line breaks.
                var protocolContent = $"---------------Releaser {Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString(3)} Protocol---------------";
                if (protocolSettings.SelectedProtocolContent.Any(x => x == ProtocolContent.BuildInformation))
                {
                    protocolContent += $"\n\n---------Version Information---------";
                    protocolContent += $"\nBuild Version = {buildInfo.Version}";
                    protocolContent += $"\nBuild Time = {buildInfo.Created:G}";
                    protocolContent += $"\nUsed Releaser Configuration = {SettingsHelper.SelectedProfile?.Name}";
                }

                if (protocolSettings.SelectedProtocolContent.Any(x => x == ProtocolContent.UserInformation))
                {
                    protocolContent += "\n\n---------User Information---------";
                    protocolContent += $"\nWindows User = {buildInfo.WindowsUser}";
                }

                if (protocolSettings.SelectedProtocolContent.Any(x => x == ProtocolContent.WorkstationInformation))
                {
                    protocolContent += $"\n\n---------Workstation Information---------";
                    protocolContent += $"\nWorkstation = {buildInfo.WorkstationName}";
                    // The Buildmachine line appears only when true; nothing is written for false.
                    if (SettingsHelper.SystemSettings.IsBuildmachine)
                        protocolContent += $"\nBuildmachine = True";
                }

                if (protocolSettings.SelectedProtocolContent.Any(x => x == ProtocolContent.FileVersions))
                {
                    protocolContent += "\n\n---------File Version Information---------";
                    // With no file data this section keeps its heading but lists no files.
                    sourceFileInfos?.ForEach(x => protocolContent += $"\n{x.Filename} = {x.FileVersion}");
                }

                logHelper.AddLog($"Writing log to {protocolDestinationFile}", LogType.Warning);
                // The parent folder is created so that writing to a new location does not fail; an
                // existing protocol file is overwritten.
                if (!Directory.Exists(Path.GetDirectoryName(protocolDestinationFile)))
                    Directory.CreateDirectory(Path.GetDirectoryName(protocolDestinationFile));
                File.WriteAllText(protocolDestinationFile, protocolContent);

                // NuGet versions never appear in the text protocol; they only reach the JSON, so
                // this runs after the text is written and before the save.
                if (protocolSettings.SelectedProtocolContent.Any(x => x == ProtocolContent.SerializedNugetVersions))
                    ReadNugetVersions(settings, buildInfo, logHelper);

                //Serialize Json for data transfer
                if (protocolSettings.SelectedProtocolContent.Any(x => x == ProtocolContent.SerializedBuildInfo) || protocolSettings.SelectedProtocolContent.Any(x => x == ProtocolContent.SerializedNugetVersions))
                {
                    var buildInfofilePath = protocolSettings.BuildInfoFilePath;
                    // With no BuildInfoFilePath the JSON goes into the protocol's folder with no
                    // file name passed to the serializer; otherwise the setting is split into
                    // folder and file name.
                    var serializedJson = string.IsNullOrWhiteSpace(buildInfofilePath) 
                        ? new Serializer().SaveObjectToJson(buildInfo, Path.GetDirectoryName(protocolDestinationFile)) 
                        : new Serializer().SaveObjectToJson(buildInfo, Path.GetDirectoryName(buildInfofilePath), Path.GetFileName(buildInfofilePath));
                    if (!serializedJson.Successful)
                    {
                        logHelper.AddLog(serializedJson.Error, LogType.Error);
                        operationResult = new OperationResult(false, serializedJson.Error);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // The loading bar is hidden only on this failure path; the normal path leaves it
                // as it is.
                ThreadingHelper.HideLoadingbar(true);
                logHelper.AddLog($"Error generating protocol:\n\n{e.Message}. More in detailed log.", LogType.Warning);
                logHelper.AddLog($"{e.GetAllExceptionmessages()}", LogType.Warning);
                operationResult = new OperationResult(e, false);
                return false;
            }
        }

        /// <summary>
        /// Fills buildInfo.NugetPackageVersions from the gathered dependencies, keyed by package ID
        /// and sorted by it. When gathering returns null the list stays null and the log reports 0;
        /// an entry with a null value yields a package with only its ID, and its source falls back
        /// to PackageConfig.
        /// </summary>
        private static void ReadNugetVersions(Settings settings, BuildInfo buildInfo, LogHelper logHelper)
        {
            var nugetPackages = NuspecGenerationHelper.GatherNugetDependencies(settings, logHelper)?.OrderBy(x => x.Key)
                .Select(x => new NugetPackageVersion
                {
                    Version = x.Value?.Version,
                    PackageID = x.Key,
                    SourceFile = x.Value?.Origin,
                    TargetFramework = x.Value?.TargetFramework,
                    Source = ConvertSourceType(x.Value?.Source)
                }).ToList();
            logHelper.AddLog($"{nugetPackages?.Count ?? 0} Nuget dependencies found.", LogType.Success);
            buildInfo.NugetPackageVersions = nugetPackages;
        }

        /// <summary>
        /// Maps the gathering side's source enum to the DTO's nested enum by name; null or any
        /// unlisted value falls back to PackageConfig.
        /// </summary>
        private static NugetPackageVersion.PackageSource ConvertSourceType(PackageSource? packageSource)
        {
            switch (packageSource)
            {
                case PackageSource.PackageConfig:
                    return NugetPackageVersion.PackageSource.PackageConfig;
                case PackageSource.ProjectFile:
                    return NugetPackageVersion.PackageSource.ProjectFile;
                default:
                    return NugetPackageVersion.PackageSource.PackageConfig;
            }
        }
    }
}
