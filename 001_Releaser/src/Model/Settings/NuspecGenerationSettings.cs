using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
    /// <summary>
    /// All collection properties start null and have to be assigned before use. No setter raises
    /// PropertyChanged, so UI bindings do not refresh on their own.
    /// </summary>
    [Serializable]
    public class NuspecGenerationSettings : INotifyPropertyChanged
    {
        public string Author { get; set; }
        public string AutoIncludePath { get; set; }
        public bool AutoIncludeEnabled { get; set; }
        public string Description { get; set; }
        public string DestinationPrefixForFiles { get; set; }
        public bool GenerateNuspec { get; set; }
        public string IconUrl { get; set; }
        public string Language { get; set; }
        public string NuspecFilePath { get; set; }
        public bool NuspecGenerationEnabled { get; set; }
        public string Owner { get; set; }
        public string PackageId { get; set; }
        public string ProjectUrl { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Entries to leave out of the automatic include from AutoIncludePath.
        /// </summary>
        public ObservableCollection<string> ExcludesFromAutoInclue { get; set; }
        public ObservableCollection<NuspecDependency> NuspecDependencies { get; set; }
        /// <summary>
        /// Files added to the nuspec explicitly, in addition to the automatic includes.
        /// </summary>
        public ObservableCollection<NuspecFile> StaticNuspecFiles { get; set; }
        public string Summary { get; set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged
    }
}
