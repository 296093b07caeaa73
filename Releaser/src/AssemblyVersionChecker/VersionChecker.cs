/*
 * Compares the assemblies found in a binaries folder against the versions recorded in an XML file
 * in the project directory. The constructor loads the stored AssemblyVersions, with an empty list
 * as the default. CheckAsselblyVersions then sets CurrentVersion on records whose assembly name
 * matches and appends records for unknown assemblies. It hands back the very list that was loaded.
 * SaveAssemblyVersions writes a list back to the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AssemblyVersionChecker.Model;
using SerializeHelper;
using SerializeHelper.Model;

namespace AssemblyVersionChecker
{
    public class VersionChecker
    {
        private readonly string _pathToSettingsFile;
        private readonly string _projectDir;
        private readonly string _fileName;
        private readonly AssemblyVersions _assemblyVersions;

        public VersionChecker(string projectDir, string fileName)
        {
            // With a blank projectDir every field stays null. A later check then returns a null
            // list even when the binaries folder exists, because every Add is null-conditional.
            if (string.IsNullOrWhiteSpace(projectDir))
            {
                return;
            }

            _pathToSettingsFile = Path.Combine(projectDir, fileName);
            _projectDir = projectDir;
            _fileName = fileName;
            if (_pathToSettingsFile != null)
            {
                var versionsDefault = new AssemblyVersions
                {
                    AssemblyInfos = new List<AssemblyVersionInfo>()
                };
                _assemblyVersions = new Deserializer().OpenFromXml<AssemblyVersions>(_projectDir,
                    out SerializeHelperReturnParameter _,
                    versionsDefault, _fileName
                    );
            }
        }

        /// <summary>
        /// The result comes back through the out parameter, and it is null when the folder does not
        /// exist.
        /// </summary>
        public void CheckAsselblyVersions(string pathToBinaries, out List<AssemblyVersionInfo> assemblyInfos)
        {
            assemblyInfos = null;
            if (!Directory.Exists(pathToBinaries))
            {
                return;
            }

            // This is the loaded list itself, so updates change _assemblyVersions and repeated
            // calls build on earlier results.
            var returnInfos = _assemblyVersions?.AssemblyInfos;
            // Subfolders are searched too, so a DLL name found twice yields one record. For
            // example, bin/A.dll 1.0 and bin/sub/A.dll 2.0 give one record with the first path and
            // the version of whichever file came last.
            foreach (var file in Directory.GetFiles(pathToBinaries, "*.dll", SearchOption.AllDirectories))
            {
                AssemblyName assembly;
                try
                {
                    // Files that are not .NET assemblies throw here and are skipped.
                    assembly = AssemblyName.GetAssemblyName(file);
                }
                catch (Exception e)
                {
                    assembly = null;
                }

                if (assembly != null)
                {
                    if (returnInfos != null && returnInfos.Any())
                    {
                        // Stored records with no matching file keep a null CurrentVersion, so
                        // IsMissing is true for them.
                        var oldVersion = returnInfos?.FirstOrDefault(x =>
                            x.AssemblyName != null && x.AssemblyName.Equals(assembly.Name));
                        if (oldVersion != null)
                        {
                            // Only CurrentVersion is changed. Action and NeedsConfirmation are not
                            // recomputed.
                            oldVersion.CurrentVersion = new Version(assembly.Version?.ToString());

                        }
                        else
                        {
                            // Records made by an object initializer skip the comparing
                            // constructor, so their Action is the default value.
                            returnInfos?.Add(new AssemblyVersionInfo
                            {
                                AssemblyName = assembly.Name,
                                AssemblyPath = file,
                                CurrentVersion = new Version(assembly.Version.ToString()),
                            });
                        }
                    }
                    else
                    {
                        returnInfos?.Add(new AssemblyVersionInfo
                        {
                            AssemblyName = assembly.Name,
                            AssemblyPath = file,
                            CurrentVersion = new Version(assembly.Version.ToString()),
                        });
                    }
                }
            }

            assemblyInfos = returnInfos;
        }

        public void SaveAssemblyVersions(List<AssemblyVersionInfo> assemblyInfos)
        {
            var versions = new AssemblyVersions
            {
                AssemblyInfos = assemblyInfos
            };

            // The stored path is split back into a folder and a file name for the serializer.
            new Serializer().SaveObjectToXml(versions, Path.GetDirectoryName(_pathToSettingsFile),
                Path.GetFileName(_pathToSettingsFile));
        }
    }
}
