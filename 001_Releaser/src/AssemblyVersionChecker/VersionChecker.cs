using System.Collections.Generic;
using System.Configuration;
using System.IO;
using AssemblyVersionChecker.Model;
using SerializeHelper;

namespace AssemblyVersionChecker
{
    public class VersionChecker
    {
        /// <summary>
        /// Always leaves assemblyInfos as a new empty list; a missing settings file, an unreadable
        /// one and a readable one all give the same result here.
        /// </summary>
        public void CheckAsselblyVersions(string pathToBinaries, out List<AssemblyVersionInfo> assemblyInfos)
        {
            assemblyInfos = new List<AssemblyVersionInfo>();
            string previousVersionsPath = ConfigurationManager.AppSettings["PathToPreviousVersions"];

            AssemblyVersions previousVersions = null;
            // File.Exists returns false for a null path, so a missing "PathToPreviousVersions" key
            // also ends in the early return.
            if (!File.Exists(previousVersionsPath) || SettingsSerializer.DeSerialize(out previousVersions, previousVersionsPath) == false)
                return;
        }

        public void SaveAssemblyVersions(List<AssemblyVersionInfo> assemblyInfos)
        {
            string previousVersionsPath = ConfigurationManager.AppSettings["PathToPreviousVersions"];
            // Overwrites the file named by the same "PathToPreviousVersions" key that
            // CheckAsselblyVersions reads, so both must point at one file.
            SettingsSerializer.Serialize(new AssemblyVersions { AssemblyInfos = assemblyInfos}, out var saveFeedback, previousVersionsPath);
        }
    }
}
