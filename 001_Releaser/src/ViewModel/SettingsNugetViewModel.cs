using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Releaser.Model.Settings;

namespace Releaser.ViewModel
{
    public partial class SettingsNugetViewModel : ViewModelBase
    {
        public Settings Settings
        {
            get => m_settings;
            // Each assignment rebuilds the dependent models, even when the same instance is set
            // again.
            set {
                m_settings = value;
                UpdateReleaserModels();
            }
        }

        public bool NugetEnabled { get; set; }

        public ObservableCollection<NugetPublicationSetting> NugetSettings { get; set; }

        public NugetPublicationSetting SelectedNugetSetting { get; set; }

        public bool NugetSettingIsSelected => SelectedNugetSetting != null;

        public string Name { get; set; }

        public string DllForVersioningPath { get; set; }

        public NugetVersionIncrementType SelectedIncrementType { get; set; }

        public string NuspecPath { get; set; }

        public string NugetServerAdress { get; set; }

        public string NugetApiKey { get; set; }

        public bool DisableVersionIncrementCheck { get; set; }

        public bool EnableNugetDebugging { get; set; }

        public string NugetDebugPath { get; set; }

        public bool IsDirty { get; set; }

        public RelayCommand AddNugetConfiguration => new RelayCommand(() =>
        {
            // Nothing is added when no publication setting is selected, and IsDirty stays
            // unchanged.
            if (!NugetSettingIsSelected)
                return;

            SelectedNugetSetting.NugetPackageSettings.Add(new NugetPackageSetting
            {
                AssemblyVersionCheckerPath = DllForVersioningPath,
                NuspecPath = NuspecPath,
                VersionIncrementType = SelectedIncrementType.ToString(),
                DisableVersionCheck = DisableVersionIncrementCheck
            });

            // Marks unsaved changes; only SaveChanges clears the flag.
            IsDirty = true;
        });

        public RelayCommand SaveChanges => new RelayCommand(() =>
        {
            // Saves the whole NuGet settings object, not just the selected entry.
            MainSettings.NugetSettings.Serialize();

            IsDirty = false;
        });

        public RelayCommand DeleteNugetConfiguration { get; }
    }
}
