/*
 * Builds a NuGet nuspec XML file from the release settings and collects the package references
 * used in the configured solutions. GenerateNuspec assembles the metadata, the active static
 * files, the dependencies and, optionally, every file under an auto-include directory. It then
 * moves all unqualified elements into the nuspec namespace and saves the file. For auto-versioned
 * dependencies it calls GetDependencyVersion, which runs GatherNugetDependencies and looks the
 * package up in the result; the resolved version is written back into the settings, which are
 * saved each time. A missing auto-include directory is reported through a false result, while an
 * unresolvable or conflicting dependency version throws.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Releaser.Model;
using Releaser.Model.Settings;
using EAS.DevExpressGenericDialogs.Helper;
using System.Collections.Generic;
using MoreLinq;
using EasDataTransfer.DTO.Common;
using System.IO;

namespace Releaser.Helper
{
    /// <summary>
    /// Helps to generate nuspec files
    /// </summary>
    public static class NuspecGenerationHelper
    {
        #region Methods

        /// <summary>
        /// Geneartes the nuspec based on the settings
        /// </summary>
        /// <param name="settings">Settings to get hte nuspec information</param>
        /// <param name="version">New version</param>
        /// <param name="logHelper">The logging helper for the loadingbar</param>
        /// <param name="result">The opration result to return</param>
        /// <returns>True if successfuley, otherwise false</returns>
        public static bool GenerateNuspec(Settings settings, ModuleVersion version, LogHelper logHelper, out OperationResult result)
        {
            ThreadingHelper.ShowLoadingbar("Generating Nuspec File", logHelper: logHelper);

            var nuSettings = settings.NuspecGenerationSettings;
            // Only active static files are used, and this same list decides whether a contentFiles
            // block is emitted.
            var files = nuSettings.StaticNuspecFiles.Where(x => x.Active).ToList();

            //Root node
            var ns = (XNamespace)"http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd";
            // The root carries the nuspec namespace as an explicit xmlns attribute, while the
            // child elements are created without a namespace; they are moved into it just before
            // saving.
            var packageNode = new XElement(ns + "package",
                new XAttribute("xmlns", ns));

            //METADATA
            var metadataNode = new XElement("metadata");
            metadataNode.Attributes("xmlns").Remove();
            metadataNode.Add(new XElement("id", nuSettings.PackageId));
            metadataNode.Add(new XElement("title", nuSettings.Title));
            if (!string.IsNullOrWhiteSpace(nuSettings.Author))
                metadataNode.Add(new XElement("authors", nuSettings.Author));
            if (!string.IsNullOrWhiteSpace(nuSettings.Owner))
                metadataNode.Add(new XElement("owners", nuSettings.Owner));
            if (!string.IsNullOrWhiteSpace(nuSettings.ProjectUrl))
                metadataNode.Add(new XElement("projectUrl", nuSettings.ProjectUrl));
            if (!string.IsNullOrWhiteSpace(nuSettings.IconUrl))
                metadataNode.Add(new XElement("iconUrl", nuSettings.IconUrl));
            // A null description becomes placeholder text, but an empty or blank one is written as
            // given, unlike the optional fields above, which are skipped when blank.
            metadataNode.Add(new XElement("description", nuSettings.Description ?? "No additional description"));
            if (!string.IsNullOrWhiteSpace(nuSettings.Summary))
                metadataNode.Add(new XElement("summary", nuSettings.Summary));
            // With no version passed, 1.0.0 is written.
            metadataNode.Add(new XElement("version", version?.ToString(3) ?? "1.0.0"));
            metadataNode.Add(new XElement("requireLicenseAcceptance", false));

            //add content types
            if (files?.Any(x => x.ContentFile) == true)
            {
                var contentNode = new XElement("contentFiles");

                var includeNode = new XElement("files");
                includeNode.SetAttributeValue("include", @"any\any\*.*");
                includeNode.SetAttributeValue("buildAction", "None");
                includeNode.SetAttributeValue("flatten", "true");
                includeNode.SetAttributeValue("copyToOutput", "true");

                contentNode.Add(includeNode);

                metadataNode.Add(contentNode);
            }

            packageNode.Add(metadataNode);

            //FILES
            var filesNode = new XElement("files");
            filesNode.Attributes("xmlns").Remove();

            // Files without their own destination path fall back to the configured prefix, or to
            // lib\net452\ when that prefix is blank.
            var defaultDestination = string.IsNullOrWhiteSpace(nuSettings.DestinationPrefixForFiles) ? @"lib\net452\" : nuSettings.DestinationPrefixForFiles;
            files.ForEach(x =>
            {
                // The target is the destination folder plus the source file name only, so a source
                // C:\build\bin\App.dll with no own destination gets the target lib\net452\App.dll.
                // The file name comes from the raw path, not the wildcard-replaced one.
                var destination = (x.NuspecDestinationPath ?? defaultDestination).AddTrailingSlashes();
                var subPath = Path.GetFileName(x.FileSourcePath);
                var formattedDestination = destination + subPath;

                var fileNode = new XElement("file");
                fileNode.SetAttributeValue("src", ReplacementHelper.ReplaceWildcards(x.FileSourcePath, settings));
                fileNode.SetAttributeValue("target", formattedDestination);

                filesNode.Add(fileNode);
            });

            //dependecies
            if (nuSettings.NuspecDependencies?.Any() == true)
            {
                var dependeciesNode = new XElement("dependencies");
                dependeciesNode.Attributes("xmlns").Remove();

                nuSettings.NuspecDependencies?.ForEach(x =>
                {
                    XElement node = new XElement("dependency");

                    node.SetAttributeValue("id", x.PackageId);
                    // An auto-versioned dependency takes its version from the packages installed
                    // in the solutions; this throws if the package is not found or is referenced
                    // with differing versions.
                    var version = x.AutoVersioning ? GetDependencyVersion(x, settings, logHelper) : x.Version;

                    //if enabled the auto versioning will add and save the new version to settings
                    if (x.AutoVersioning)
                    {
                        // The settings are saved once for each auto-versioned dependency, right
                        // after its resolved version is stored.
                        x.Version = version;
                        SettingsHelper.SaveSettings(settings);
                    }

                    // These are NuGet version ranges. With version 1.2.3, ExactVersion writes
                    // [1.2.3] (only that version) and ToVerion writes (,1.2.3) (anything below
                    // it). FromVersion and None write the bare 1.2.3, which means a minimum, or an
                    // empty string when the version is null.
                    switch (x.DependencyType)
                    {
                        case DependencyType.ExactVersion:
                            node.SetAttributeValue("version", "[" + version + "]");
                            break;
                        case DependencyType.ToVerion:
                            node.SetAttributeValue("version", "(," + version + ")");
                            break;
                        case DependencyType.FromVersion:
                            node.SetAttributeValue("version", version ?? "");
                            break;
                        case DependencyType.None:
                            node.SetAttributeValue("version", version ?? "");
                            break;
                    }


                    dependeciesNode.Add(node);
                });

                // metadataNode is already attached to packageNode, and the same object is held
                // there, so dependencies added now still appear in the output.
                metadataNode.Add(dependeciesNode);
            }

            //auto generation
            var nuSettingsAutoIncludePath = nuSettings.AutoIncludePath == null ? null : ReplacementHelper.ReplaceWildcards(nuSettings.AutoIncludePath, settings)?.AddTrailingSlashes();
            if (nuSettings.AutoIncludeEnabled)
            {
                // Directory.Exists returns false for a null path, so an unset path also ends here,
                // and nothing is written.
                if (!Directory.Exists(nuSettingsAutoIncludePath))
                {
                    result = new OperationResult(false, "Error loading files for Nuspec auto generation: Directory does not exist", null, null);
                    return false;
                }

                // Takes every file in the whole directory tree, minus those matched by the
                // configured exclude list.
                var filteredStaticDirectoryFiles = Directory.GetFiles(nuSettingsAutoIncludePath, "*.*", SearchOption.AllDirectories).AsQueryable().FilterExcludes(nuSettings.ExcludesFromAutoInclue).ToList();

                filteredStaticDirectoryFiles.ForEach(x =>
                {
                    if (string.IsNullOrWhiteSpace(x))
                        return;

                    var fileNode = new XElement("file");
                    // The relative subfolder is kept. If the auto-include path resolves to
                    // C:\out\, the file C:\out\sub\a.dll gets the target lib\net452\sub\a.dll with
                    // the default prefix.
                    var formattedDestination = defaultDestination.AddTrailingSlashes() + x.Replace(nuSettingsAutoIncludePath, "");

                    fileNode.SetAttributeValue("src", x);
                    fileNode.SetAttributeValue("target", formattedDestination);

                    filesNode.Add(fileNode);
                });
            }

            // Files are appended after the metadata, so the output has metadata first, then files.
            packageNode.Add(filesNode);

            //cool replacements
            var filePath = ReplacementHelper.ReplaceWildcards(nuSettings.NuspecFilePath, settings);
            // Any existing nuspec at the resolved path is deleted before the new one is saved.
            if (File.Exists(filePath))
                File.Delete(filePath);

            var doc = new XDocument();
            doc.Add(packageNode);

            if (doc.Root != null)
            {
                // Descendants come in document order, so each parent is renamed before its
                // children. Every unqualified element therefore takes the package namespace down
                // the whole tree, and any stray xmlns attribute is dropped so it cannot conflict
                // with the qualified name on save.
                var noNamespaces = doc.Root
                    .Descendants()
                    .Where(n => n.Name.NamespaceName == "");

                foreach (var n in noNamespaces)
                {
                    n.Attributes("xmlns").Remove();
                    n.Name = n.Parent.Name.Namespace + n.Name.LocalName;
                }
            }


            doc.Save(filePath);

            // Success is reported with a default OperationResult and a log entry.
            result = new OperationResult();
            logHelper.AddLog("Successfuly generated Nuspec file", LogType.Success);
            return true;
        }

        /// <summary>
        /// Gathers the installed version of a dependency
        /// </summary>
        /// <param name="nuspecDependency">The package that is needed</param>
        /// <param name="settings">The releaser settings file</param>
        /// <param name="logHelper">Logging helper to show infos</param>
        /// <returns></returns>
        private static string GetDependencyVersion(NuspecDependency nuspecDependency, Settings settings, LogHelper logHelper)
        {
            var packageName = nuspecDependency.PackageId;
            logHelper.AddLog("Searching version for dependency " + packageName, LogType.Info);
            // The full solution scan runs again for every auto-versioned dependency. Passing this
            // dependency makes the scan throw if its package appears with differing versions.
            var dictionary = GatherNugetDependencies(settings, logHelper, nuspecDependency);

            // A package that no scanned project references cannot be versioned, so generation
            // stops with an exception.
            if (!(dictionary.TryGetValue(packageName, out var value)))
                throw new Exception("Could not determin current version for dependency " + packageName + ", cannot continue!");

            logHelper.AddLog("Successfuly found version " + value.Version, LogType.Log);
            return value.Version;
        }

        /// <summary>
        /// Gathers all nuget dependecies installed in a solution
        /// </summary>
        /// <returns>Dictionary with all dependecies</returns>
        public static Dictionary<string, NuspecDependency> GatherNugetDependencies(Settings settings, LogHelper logHelper = null, NuspecDependency nuspecDependency = null)
        {
            logHelper?.AddLog("Gathering Nuget version Infos", LogType.Log);
            var projectFileDependecies = new Dictionary<string, NuspecDependency>();

            // Each solution path is treated as a directory, and directories that do not exist are
            // skipped silently.
            foreach (var solution in settings.Solutions)
            {
                var slnPath = ReplacementHelper.ReplaceWildcards(solution.SolutionPath, settings);
                if (!Directory.Exists(slnPath)) continue;

                var files = Directory.GetFiles(slnPath, "*.csproj", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    // A malformed project file makes XDocument.Load throw, which ends the whole
                    // scan.
                    var projectFile = XDocument.Load(file);

                    // A plain string name matches only elements with no namespace, so project
                    // files that declare the MSBuild namespace yield no references here.
                    var packageReferences = projectFile.Root?.Descendants("PackageReference").ToList();

                    if (packageReferences == null || !packageReferences.Any()) continue;

                    foreach (var packageReference in packageReferences)
                    {
                        var id = packageReference?.Attribute("Include")?.Value;
                        // Only references with a Version attribute count; a version given as a
                        // child element is skipped by the check below.
                        var version = packageReference?.Attribute("Version")?.Value;

                        if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(version)) continue;

                        // The first version seen wins. If A is 1.0 in one project and 2.0 in
                        // another, the dictionary keeps 1.0, unless A is the dependency being
                        // resolved, in which case the scan throws.
                        if (projectFileDependecies.TryGetValue(id, out var dependency))
                        {
                            if (nuspecDependency != null && id == nuspecDependency.PackageId)
                            {
                                if (version != dependency.Version)
                                    throw new Exception("Cannot create dependency " + nuspecDependency.PackageId + ", multiple versions found, cannot continue!");
                            }
                        }
                        else
                        {
                            projectFileDependecies.Add(id, new NuspecDependency(id, version, null, Path.GetFileName(file), PackageSource.ProjectFile));
                        }
                    }
                }

                // packages.config files under obj folders are excluded by a backslash path check.
                // Because this runs after the csproj scan, PackageReference versions take
                // precedence for duplicate ids.
                var packagesFiles = Directory.GetFiles(slnPath, "packages.config", SearchOption.AllDirectories).ToList().Where(x => !x.Contains(@"\obj\")).ToList();

                foreach (var file in packagesFiles)
                {
                    var projectFile = XDocument.Load(file);

                    var packageReferences = projectFile.Root?.Descendants("package").ToList();

                    if (packageReferences == null || !packageReferences.Any()) continue;

                    foreach (var packageReference in packageReferences)
                    {
                        var id = packageReference?.Attribute("id")?.Value;
                        var version = packageReference?.Attribute("version")?.Value;
                        // Only packages.config entries record a target framework; csproj
                        // references store null.
                        var targetFramework = packageReference?.Attribute("targetFramework")?.Value;

                        if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(version)) continue;

                        if (projectFileDependecies.TryGetValue(id, out var dependency))
                        {
                            if (nuspecDependency != null && id == nuspecDependency.PackageId)
                            {
                                if (version != dependency.Version)
                                    throw new Exception("Cannot create dependency " + nuspecDependency.PackageId + ", multiple versions found, cannot continue!");
                            }
                        }
                        else
                        {
                            // Path.GetFileName always yields packages.config here, so the stored
                            // file name does not identify the project.
                            projectFileDependecies.Add(id, new NuspecDependency(id, version, targetFramework, Path.GetFileName(file), PackageSource.PackageConfig));
                        }
                    }
                }
            }

            logHelper?.AddLog("Successfuly gathered Nuget version Infos", LogType.Log);
            // The result is sorted by package id. With no solutions or no references the
            // dictionary is empty, which makes GetDependencyVersion throw.
            return projectFileDependecies.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
        }

        #endregion
    }
}
