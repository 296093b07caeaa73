using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
    /// <summary>
    /// contains all settings for versioncompare methods and their helpers
    /// </summary>
    [Serializable]
    public class VersionCompareSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the public properties are serialized. The list views are rebuilt from their CSV
        /// setters when loading.
        /// </summary>
        private string allFileVersionCompareDestinationPath;
        private bool allFileVersionCompareEnabled;
        private bool enableNugetVersionSetter;
        private List<string> nugetsToIgnore;
        private bool versionIncrementCheckEnabled;
        private string currentFileCheckIncrementPath;
        private string previousFileToCheckIncrementPath;
        private string prevVersionBuildinfoFilePath;
        private string fixedPathToBuildInfoFile;
        private string projectFilesToIgnoreForNugetSetterCsv;
        private List<string> projectFilesToIgnoreForNugetSetterList;
        private string fixedProjectFileNamesForNugetSetterCsv;
        private bool autoSkipConfirmDialog;

        /// <summary>
        /// outputfile for the version compare
        /// </summary>
        public string AllFileVersionCompareDestinationPath
        {
            get { return this.allFileVersionCompareDestinationPath; }
            set
            {
                this.allFileVersionCompareDestinationPath = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// indicates wether to execute version compare at all
        /// </summary>
        public bool AllFileVersionCompareEnabled
        {
            get { return this.allFileVersionCompareEnabled; }
            set
            {
                this.allFileVersionCompareEnabled = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// skips the confirm dialog when a auto settable versionproperty is found
        /// </summary>
        public bool AutoSkipConfirmDialog
        {
            get => this.autoSkipConfirmDialog;
            set
            {
                this.autoSkipConfirmDialog = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// path to help .txt for version increment check
        /// </summary>
        public string CurrentFileCheckIncrementPath
        {
            get { return this.currentFileCheckIncrementPath; }
            set
            {
                this.currentFileCheckIncrementPath = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// enables the nuget version setter feature
        /// </summary>
        public bool EnableNugetVersionSetter
        {
            get { return this.enableNugetVersionSetter; }
            set
            {
                this.enableNugetVersionSetter = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// fixes the path to the buildinfofile
        /// </summary>
        public string FixedPathToBuildInfoFile
        {
            get { return this.fixedPathToBuildInfoFile; }
            set
            {
                this.fixedPathToBuildInfoFile = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// contains all filenames for csproj that should not receive autoupgrade or downgrades
        /// </summary>
        public string ProjectFilesToIgnoreForNugetSetterCsv
        {
            get => this.projectFilesToIgnoreForNugetSetterCsv;
            set
            {
                this.projectFilesToIgnoreForNugetSetterCsv = value;
                // Keeps the CSV and the list in step. A blank value gives an empty list. Entries
                // are not trimmed, so "a, b" gives "a" and " b".
                this.projectFilesToIgnoreForNugetSetterList = string.IsNullOrWhiteSpace(value) ? new List<string>() : value.Split(',').ToList();
                OnPropertyChanged(nameof(ProjectFilesToIgnoreForNugetSetterCsv));
                OnPropertyChanged(nameof(this.ProjectFilesToIgnoreForNugetSetterList));
            }
        }

        /// <summary>
        /// contains all filenames for csproj that should not receive autoupgrade or downgrades
        /// </summary>
        [XmlIgnore]
        public List<string> ProjectFilesToIgnoreForNugetSetterList
        {
            // Null until the CSV has been set at least once, because the field has no initializer.
            get => this.projectFilesToIgnoreForNugetSetterList;
        }

        /// <summary>
        /// fixed filenames for csproj that should have a fixed versionnumber through versionsetter
        /// </summary>
        public string FixedProjectFileNamesForNugetSetterCsv
        {
            get => this.fixedProjectFileNamesForNugetSetterCsv;
            set
            {
                this.fixedProjectFileNamesForNugetSetterCsv = value;
                // Unlike the ignore list, this list starts empty rather than null.
                FixedProjectFileNamesForNugetSetterList = string.IsNullOrWhiteSpace(value) ? new List<string>() : value.Split(',').ToList();
                OnPropertyChanged(nameof(FixedProjectFileNamesForNugetSetterCsv));
                OnPropertyChanged(nameof(this.FixedProjectFileNamesForNugetSetterList));
            }
        }

        /// <summary>
        /// fixed filenames for csproj that should have a fixed versionnumber through versionsetter
        /// </summary>
        [XmlIgnore]
        public List<string> FixedProjectFileNamesForNugetSetterList { get; private set; } = new List<string>();

        /// <summary>
        /// a csv containing all nuget packages weird enough to ignore when checking for version changes
        /// </summary>
        public string NugetsToIgnoreCsv
        {
            // Only the list is stored, and the CSV is rebuilt on each read. An empty list reads as
            // null, so a blank value reads back as null.
            get => this.nugetsToIgnore is { Count: > 0 } ? String.Join(",", this.nugetsToIgnore) : null;
            set
            {
                this.nugetsToIgnore = string.IsNullOrWhiteSpace(value) ? new List<string>() : value.Split(',').ToList();
                OnPropertyChanged(nameof(this.NugetsToIgnoreCsv));
                OnPropertyChanged(nameof(this.NugetsToIgnoreList));
            }
        }

        /// <summary>
        /// all nuget packages weird enough to ignore when checking for version changes
        /// </summary>
        [XmlIgnore]
        public List<string> NugetsToIgnoreList
        {
            // Null until NugetsToIgnoreCsv is set. Before then, AddNugetToIgnore takes the
            // null-CSV branch.
            get => this.nugetsToIgnore;
        }

        /// <summary>
        /// helper .txt on where before version increment
        /// </summary>
        public string PreviousFileToCheckIncrementPath
        {
            get { return this.previousFileToCheckIncrementPath; }
            set
            {
                this.previousFileToCheckIncrementPath = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// buildinfo file to compare against
        /// </summary>
        public string PrevVersionBuildinfoFilePath
        {
            get { return this.prevVersionBuildinfoFilePath; }
            set
            {
                this.prevVersionBuildinfoFilePath = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// enables the version increment check feature
        /// </summary>
        public bool VersionIncrementCheckEnabled
        {
            get { return this.versionIncrementCheckEnabled; }
            set
            {
                this.versionIncrementCheckEnabled = value;
                this.OnPropertyChanged();
            }
        }

        #region [Interface]

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region [AddMethods]
        /// <summary>
        /// Blank names are ignored. Duplicates are skipped by a case-sensitive match. The += reads
        /// the rebuilt CSV and splits it again; for example, "A,B" plus "C" gives "A,B,C".
        /// </summary>
        public void AddNugetToIgnore(string nugetToIgnore)
        {
            if(string.IsNullOrWhiteSpace(nugetToIgnore)) return;

            if (this.NugetsToIgnoreCsv == null)
            {
                this.NugetsToIgnoreCsv = nugetToIgnore;

            }
            else if (!this.NugetsToIgnoreList.Contains(nugetToIgnore))
            {
                this.NugetsToIgnoreCsv += $",{nugetToIgnore}";
            }
        }

        /// <summary>
        /// A null CSV is replaced. An empty, non-null CSV takes the append branch, so "" plus "x"
        /// gives ",x" and the list becomes "" and "x".
        /// </summary>
        public void AddProjectToIgnore(string ignoreString)
        {
            if (this.ProjectFilesToIgnoreForNugetSetterCsv == null)
            {
                this.ProjectFilesToIgnoreForNugetSetterCsv = ignoreString;

            }
            else if (!this.ProjectFilesToIgnoreForNugetSetterList.Contains(ignoreString))
            {
                this.ProjectFilesToIgnoreForNugetSetterCsv += $",{ignoreString}";
            }
        }
        /// <summary>
        /// Same rules as AddProjectToIgnore, applied to the fixed-version list.
        /// </summary>
        public void AddProjectToFix(string projectToFix)
        {
            if (this.FixedProjectFileNamesForNugetSetterCsv == null)
            {
                this.FixedProjectFileNamesForNugetSetterCsv = projectToFix;

            }
            else if (!this.FixedProjectFileNamesForNugetSetterList.Contains(projectToFix))
            {
                this.FixedProjectFileNamesForNugetSetterCsv += $",{projectToFix}";
            }
        }

        #endregion
    }
}
