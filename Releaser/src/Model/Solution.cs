/*
 * Describes one solution to process: where it lives, how to build it, and which source, backup,
 * package-restore and cleanup steps apply. Three constructors give different starting states. One
 * leaves everything at defaults, one sets a new Id and marks the solution as main with backup on,
 * and one fills the name and .sln path from a folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Releaser.Model
{
    [Serializable]
    public class Solution
    {
        public Guid Id { get; set; }
        public bool Active { get; set; }
        public string Name { get; set; }
        public string SolutionPath { get; set; }
        public string SlnCompletePath { get; set; }
        public string BuildConfiguration { get; set; }
        public bool GetSourcecode { get; set; }
        public bool BackupSourcecode { get; set; }
        public bool LoadNugetPackages { get; set; }
        public bool IsMainSolution { get; set; }
        public int? CompileRetries { get; set; }
        public string CleanupPattern { get; set; }
        public bool CleanRestore { get; set; }
        public string TfExcecuteParemeters { get; set; }
        public string NugetCliArguments { get; set; }

        /// <summary>
        /// Not serialized. Reading splits CleanupPattern on commas, so the default pattern gives
        /// four entries: "\obj", "\bin", "\Binaries" and "\packages". A null pattern reads as null,
        /// and assigning null throws ArgumentNullException from string.Join.
        /// </summary>
        [XmlIgnore]
        public List<string> CleanupPatternList
        {
            get => CleanupPattern?.Split(',').ToList();
            set => CleanupPattern = string.Join(",", value);
        }

        public Solution()
        {
        }

        /// <summary>
        /// Gives a new Id, marks the solution as main with source backup on, and sets the default
        /// build arguments and cleanup pattern.
        /// </summary>
        public Solution(bool init)
        {
            Id = Guid.NewGuid();
            IsMainSolution = true;
            BackupSourcecode = true;
            BuildConfiguration = "/p:Configuration=Release /p:Platform=\"Any CPU\" /m";
            CleanupPattern = @"\obj,\bin,\Binaries,\packages";
        }

        /// <summary>
        /// Unlike the init constructor, this leaves Id as Guid.Empty and IsMainSolution false.
        /// </summary>
        public Solution(string path)
        {
            // The folder's own name, so "C:\src\App" gives "App".
            Name = System.IO.Path.GetFileName(path);
            SolutionPath = path;
            // Searches only the top folder and takes the first .sln match, or null when there is
            // none; Directory.GetFiles throws if the folder does not exist.
            SlnCompletePath = System.IO.Directory.GetFiles(path, "*.sln").FirstOrDefault();
            BuildConfiguration = "/p:Configuration=Release /p:Platform=\"Any CPU\" /m";
            CleanupPattern = @"\obj,\bin,\Binaries,\packages";
        }

        #region

        public override string ToString()
        {
            if (Name != null) return Name; else return "No Name";
        }
        
        #endregion
    }
}
