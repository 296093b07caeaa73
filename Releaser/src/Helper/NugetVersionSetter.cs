/*
 * Aligns NuGet package versions in a set of solutions with the versions listed in a BuildInfo.json
 * file. GetChanges loads every .csproj and packages.config found below each solution path and
 * compares each package entry with the build info. It returns the differences as NugetChange
 * objects that keep the XML element they came from, together with the loaded documents.
 * ApplyChanges must then be called with that same data: it applies the changes marked ApplyUpdate
 * and saves the documents, so whatever ApplyChange does to those elements is written to the files.
 * GetChanges itself writes nothing to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasDataTransfer.DTO.Common;
using EasDataTransfer.DTO.Releaser;
using MoreLinq;
using Releaser.Model;
using Releaser.Model.Settings;
using SerializeHelper;
using SerializeHelper.Model;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using VersionCompareSettings = Releaser.Model.Settings.VersionCompareSettings;

namespace Releaser.Helper
{
    public static class NugetVersionSetter
    {
        #region Methods

        /// <summary>
        /// Reads the build info, then scans project files and packages.config files.
        /// data.XdocsToSave is filled even when no version differs.
        /// </summary>
        public static OperationResult GetChanges(Settings settings, out NugetVersionSetterData data, string buildinfoFilePath = null)
        {
            data = new NugetVersionSetterData();

            // The path defaults to null, and File.Exists returns false for null, so a call without
            // a path ends here.
            if (!File.Exists(buildinfoFilePath))
            {
                return new OperationResult(false, $"BuildInfo.json file does not exist");
            }

            var deserializer = new Deserializer();
            SerializeHelperReturnParameter error;
            var buildinfo = deserializer.OpenFromJson<BuildInfo>(Path.GetDirectoryName(buildinfoFilePath), Path.GetFileName(buildinfoFilePath), out error);

            if (!error.Successful)
            {
                return new OperationResult(false, $"BuildInfo.json could not be deserialized:\n{error.Error}");
            }

            // ToDictionary throws if the build info lists a package id twice. Later lookups match
            // ids case-sensitively.
            var nugetDict = buildinfo.NugetPackageVersions.ToDictionary(x => x.PackageID, x => x.Version);
            int changesCount = 0;

            data.XdocsToSave = new ObservableCollection<XdocToSave>();
            ObservableCollection<NugetChange> changesList = new ObservableCollection<NugetChange>();

            foreach (var projectFile in GetAppProjectFiles(settings))
            {
                var xdoc = XDocument.Load(projectFile);
                var packageReferences = xdoc.Root
                    ?.Descendants("PackageReference").ToList();

                // A file with no root or no package entries is neither compared nor added to the
                // documents to save.
                if (packageReferences == null || !packageReferences.Any()) continue;

                // Each entry is compared with the build info and, when its version differs,
                // recorded in changesList with its element. changesCount is passed by ref so the
                // calls can add to it.
                packageReferences.ForEach(x => CompareAndUpdateProject(nugetDict, changesList, x, projectFile, settings, ref changesCount));
                data.XdocsToSave.Add(new XdocToSave(xdoc, projectFile));
            }

            foreach (var packageConfig in GetPackagesConfigFiles(settings))
            {
                var xdoc = XDocument.Load(packageConfig);
                var packagesConfig = xdoc.Root
                    ?.Descendants("package").ToList();

                if (packagesConfig == null || !packagesConfig.Any()) continue;

                packagesConfig.ForEach(x => CompareAndUpdatePackageConfig(nugetDict, changesList, x, packageConfig, settings, ref changesCount));
                data.XdocsToSave.Add(new XdocToSave(xdoc, packageConfig));
            }

            // In this case data.Changes is left unassigned, while the loaded documents stay in
            // data.XdocsToSave.
            if (changesCount == 0)
            {
                return new OperationResult("All nuget versions are already in correct version");
            }

            data.Changes = changesList;
            return new OperationResult();
        }



        /// <summary>
        /// Expects the data from GetChanges. Only changes whose ApplyUpdate is set are applied and
        /// counted in the returned message.
        /// </summary>
        public static OperationResult ApplyChanges(NugetVersionSetterData data)
        {
            if (data == null) return new OperationResult(false, "No data");

            int changesToWrite = 0;

            data.Changes?.Where(x => x.ApplyUpdate).ForEach(x =>
            {
                x.ApplyChange();
                changesToWrite++;
            });

            // Every loaded document is saved, including those where no change was selected, so
            // each scanned file is written back.
            data.XdocsToSave.ForEach(x => x.Document?.Save(x.Path));

            return new OperationResult($"{changesToWrite} Changes successfuly writen");
        }


        /// <summary>
        /// Collects .csproj files recursively under each solution path that exists after wildcard
        /// replacement. Paths that do not exist are skipped without an error.
        /// </summary>
        private static List<string> GetAppProjectFiles(Settings settings)
        {
            List<string> res = new List<string>();

            foreach (Solution solution in settings.Solutions)
            {
                var replacedSolutionPath = ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings);

                if (Directory.Exists(replacedSolutionPath))
                {
                    var filePaths =
                        Directory.GetFiles(replacedSolutionPath, "*.csproj", SearchOption.AllDirectories);

                    var ignoreList = settings.VersionCompareSettings.ProjectFilesToIgnoreForNugetSetterList;

                    // File names are compared exactly and case-sensitively. A listed name is
                    // dropped wherever it appears in the tree.
                    if (ignoreList.Any())
                    {
                        filePaths = filePaths.Where(x =>
                            ignoreList.All(y => y != Path.GetFileName(x))).ToArray();
                    }

                    var fixedList = settings.VersionCompareSettings.FixedProjectFileNamesForNugetSetterList;

                    // A non-empty fixed list works as an allow-list applied after the ignore list,
                    // so a name in both lists is still dropped.
                    if (fixedList.Any())
                    {
                        filePaths = filePaths.Where(x =>
                            fixedList.Any(y => y == Path.GetFileName(x))).ToArray();
                    }

                    res.AddRange(filePaths);
                }
            }

            return res;
        }

        /// <summary>
        /// Uses the same ignore and fixed lists as the project search, matched against the name
        /// "packages.config". A fixed list without that name excludes every packages.config, and
        /// listing it as ignored does the same.
        /// </summary>
        private static List<string> GetPackagesConfigFiles(Settings settings)
        {
            List<string> res = new List<string>();

            foreach (Solution solution in settings.Solutions)
            {
                var replacedSolutionPath = ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings);

                if (Directory.Exists(replacedSolutionPath))
                {
                    var filePaths =
                        Directory.GetFiles(replacedSolutionPath, "packages.config", SearchOption.AllDirectories);

                    var ignoreList = settings.VersionCompareSettings.ProjectFilesToIgnoreForNugetSetterList;

                    if (ignoreList.Any())
                    {
                        filePaths = filePaths.Where(x =>
                            ignoreList.All(y => y != Path.GetFileName(x))).ToArray();
                    }

                    var fixedList = settings.VersionCompareSettings.FixedProjectFileNamesForNugetSetterList;

                    if (fixedList.Any())
                    {
                        filePaths = filePaths.Where(x =>
                            fixedList.Any(y => y == Path.GetFileName(x))).ToArray();
                    }

                    res.AddRange(filePaths);
                }
            }

            return res;
        }



        /// <summary>
        /// Handles a PackageReference element from a project file by reading its Include and
        /// Version attributes. A version given as a child element leaves the attribute missing, so
        /// the entry is skipped.
        /// </summary>
        private static void CompareAndUpdateProject(Dictionary<string, string> nugetDict, ObservableCollection<NugetChange> changesList, XElement element, string projectFile, Settings settings, ref int changesCount)
        {
            var nugetName = element?.Attribute("Include")?.Value;
            var currentVersionString = element?.Attribute("Version")?.Value;

            if (string.IsNullOrWhiteSpace(nugetName) || string.IsNullOrWhiteSpace(currentVersionString)) return;

            var buildInfoVersionString = nugetDict.ContainsKey(nugetName) ? nugetDict[nugetName] : null;

            if(buildInfoVersionString == null)
                return;

            // Version.TryParse rejects prerelease or floating versions such as 2.0.0-beta or 1.*,
            // so such entries, here or in the project, are skipped without a change.
            var buildInfoVersion = Version.TryParse(buildInfoVersionString, out var bres)
                ? bres
                : null;

            if (buildInfoVersion == null) return;

            var currentVersion = Version.TryParse(currentVersionString, out var cres)
                ? cres
                : null;


            if (currentVersion == null) return;

            if (CheckForNugetIgnore(nugetName, settings.VersionCompareSettings)) return;

            if (buildInfoVersion != currentVersion)
            {
                changesList.Add(new NugetChange(nugetName, currentVersion.ToString(), buildInfoVersion.ToString(),projectFile, element));
                changesCount++;
            }
        }

        /// <summary>
        /// Same comparison as CompareAndUpdateProject, applied to a packages.config package
        /// element, whose id and version attributes are lowercase.
        /// </summary>
        private static void CompareAndUpdatePackageConfig(Dictionary<string, string> nugetDict, ObservableCollection<NugetChange> changesList, XElement element, string packageConfig, Settings settings, ref int changesCount)
        {
            var nugetName = element?.Attribute("id")?.Value;
            var currentVersionString = element?.Attribute("version")?.Value;

            if (string.IsNullOrWhiteSpace(nugetName) || string.IsNullOrWhiteSpace(currentVersionString)) return;

            var buildInfoVersionString = nugetDict.ContainsKey(nugetName) ? nugetDict[nugetName] : null;

            if (buildInfoVersionString == null)
                return;

            var buildInfoVersion = Version.TryParse(buildInfoVersionString, out var bres)
                ? bres
                : null;

            if (buildInfoVersion == null) return;

            var currentVersion = Version.TryParse(currentVersionString, out var cres)
                ? cres
                : null;


            if (currentVersion == null) return;

            if (CheckForNugetIgnore(nugetName, settings.VersionCompareSettings)) return;

            if (buildInfoVersion != currentVersion)
            {
                changesList.Add(new NugetChange(nugetName, currentVersion.ToString(), buildInfoVersion.ToString(), packageConfig, element));
                changesCount++;
            }
        }

        /// <summary>
        /// Each entry in NugetsToIgnoreList is a literal package id in which * stands for any run
        /// of characters. The pattern is rebuilt on every call and matches the whole id,
        /// case-sensitively.
        /// </summary>
        private static bool CheckForNugetIgnore(string nugetName, VersionCompareSettings compareSettings)
        {
            if (compareSettings.NugetsToIgnoreList?.Any() != true) return false;

            // Escaping turns * into \*, which is then replaced by (?:.*). For example, entries
            // Lib.* and Tools.Core give ^(?:Lib\.(?:.*)|Tools\.Core)$, which matches Lib.Data but
            // not MyLib.Data.
            var regex = new Regex("^(?:" + string.Join("|", compareSettings.NugetsToIgnoreList.Select(Regex.Escape))
                .Replace("\\*", "(?:.*)") + ")$");


            return regex.IsMatch(nugetName);
        }
        #endregion

    }
}
