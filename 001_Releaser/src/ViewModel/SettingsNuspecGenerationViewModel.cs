using System.Runtime.CompilerServices;
using DevExpress.Xpf.Dialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NuGet.Versioning;
using Releaser.Model;
using Releaser.Model.Events;
using Releaser.Model.PathVariables;
using Releaser.Model.Settings;

namespace Releaser.ViewModel
{
    public partial class SettingsNuspecGenerationViewModel : ViewModelBase
    {
        /// <summary>
        /// Public field rather than a property, so changing it raises no change notification.
        /// </summary>
        public ViewModelLocator Locator;

        public NuspecGenerationSettings Settings { get; set; }

        public NuspecDependency SelectedDependency { get; set; }

        public NuspecFile SelectedNuspecFile { get; set; }

        /// <summary>
        /// Reads and writes a field typed more loosely than string; only string values survive the
        /// getter.
        /// </summary>
        public string SelectedExclude {
            // The cast throws if the backing field holds a non-string; a null field gives null.
            get => (string)m_selectedExcludes;
            set => m_selectedExcludes = value;
        }

        public RelayCommand TryAutoFill { get; }

        public RelayCommand ClearSettings { get; }

        public RelayCommand AddDefaultExcludes { get; }

        public RelayCommand AddExclude { get; }

        public RelayCommand ModifyExclude { get; }

        public RelayCommand RemoveExclude { get; }

        public RelayCommand AddNuspecFile { get; }

        public RelayCommand ModifyNuspecFile { get; }

        public RelayCommand RemoveNuspecFile { get; }

        public RelayCommand AddDependency { get; }

        public RelayCommand ModifyDependency { get; }

        public RelayCommand RemoveDependency { get; }

        public RelayCommand AddExistingDependency { get; }
    }
}
