using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Releaser.Model.Settings;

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

        /// <summary>
        /// Null means no retry count was configured.
        /// </summary>
        public int? CompileRetries { get; set; }

        public string CleanupPattern { get; set; }

        public bool CleanRestore { get; set; }

        public string TfExcecuteParemeters { get; set; }

        public string NugetCliArguments { get; set; }

        /// <summary>
        /// Not written by XmlSerializer, so it is empty after loading and has to be rebuilt from
        /// CleanupPattern.
        /// </summary>
        [XmlIgnore]
        public List<string> CleanupPatternList { get; set; }

        public override string ToString()
        {
            return $"{Name} - Main solution: {IsMainSolution}, Loading source: {GetSourcecode}, Loading nuget: {LoadNugetPackages}";
        }
    }
}
