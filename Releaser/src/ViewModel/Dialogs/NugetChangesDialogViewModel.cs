/*
 * Backs a dialog that lists NuGet package changes computed by NugetVersionSetter.GetChanges from
 * Settings and DialogFileName, lets the user tick or untick them, and applies the ticked ones. The
 * load and reload commands both fetch the changes, so Settings and DialogFileName must be set
 * before the view fires its loaded command. The ignore and fix commands record the selected change
 * in the version-compare settings and then reload, so the list follows the new rules. The OK
 * command applies Data and, on success, saves the main view model's settings, fetched through a
 * private locator.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MoreLinq;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using System.IO;

namespace Releaser.ViewModel.Dialogs
{
    public class NugetChangesDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Gives access to the shared MainViewModel whose MainSettings are saved after changes are
        /// applied.
        /// </summary>
        private readonly ViewModelLocator _locator = new ViewModelLocator();

        public string DialogFileName { get; set; }

		public Settings Settings { get; set; }

		private NugetVersionSetterData _data;

        public NugetVersionSetterData Data
        {
            get => _data;
            set
            {
                // An unchanged value returns early, so bindings get no needless notification.
                if (_data == value)
                {
                    return;
                }

                _data = value;
                RaisePropertyChanged(() => Data);
            }
        }

        private NugetChange _selectedChange;

        public NugetChange SelectedChange
        {
            get => _selectedChange;
            set
            {
                if (_selectedChange == value)
                {
                    return;
                }

                _selectedChange = value;
                RaisePropertyChanged(() => SelectedChange);
            }
        }

        private string _excludeString;

        public string ExcludeString
        {
            get => _excludeString;
            set
            {
                if (_excludeString == value)
                {
                    return;
                }

                _excludeString = value;
                RaisePropertyChanged(() => ExcludeString);
            }
        }

        private RelayCommand _selectAll;

        public RelayCommand SelectAll => _selectAll ?? (_selectAll =
            new RelayCommand(SelectAll_Execute, () => true));

        private void SelectAll_Execute()
        {
            // Sets ApplyUpdate on every listed change; with no Data or no Changes list nothing
            // happens.
            Data?.Changes?.ForEach(x => x.ApplyUpdate = true);
        }

        private RelayCommand _selectNone;

        public RelayCommand SelectNone => _selectNone ?? (_selectNone =
            new RelayCommand(SelectNone_Execute, () => true));

        private void SelectNone_Execute()
        {
            Data?.Changes?.ForEach(x => x.ApplyUpdate = false);
        }

        private RelayCommand _reloadChanges;

        public RelayCommand ReloadChanges => _reloadChanges ?? (_reloadChanges =
            new RelayCommand(ReloadChanges_Execute, () => true));

        private void ReloadChanges_Execute()
        {
            // Data is replaced only when the result validates; otherwise the list shown before
            // stays in place.
            if (ExtensionMethods.ValidateOpResult(NugetVersionSetter.GetChanges(Settings, out var data, DialogFileName), false))
            {
                Data = data;
            }
        }



        private RelayCommand _loadedCommand;
        public RelayCommand LoadedCommand => _loadedCommand ?? (_loadedCommand =
            new RelayCommand(LoadedCommand_Execute, () => true));

        private void LoadedCommand_Execute()
        {
            if (ExtensionMethods.ValidateOpResult(NugetVersionSetter.GetChanges(Settings, out var data, DialogFileName), false))
            {
                Data = data;
            }
        }

        private RelayCommand _ignoreNuget;

        public RelayCommand IgnoreNuget => _ignoreNuget ?? (_ignoreNuget =
            new RelayCommand(IgnoreNuget_Execute, () => true));

        private void IgnoreNuget_Execute()
        {
            // Without a selected change there is nothing to ignore. The list is reloaded so it
            // reflects the changed ignore settings.
            if (SelectedChange == null) return;
            Settings.VersionCompareSettings.AddNugetToIgnore(SelectedChange.PackageName);
            ReloadChanges.Execute(null);
        }

        private RelayCommand _addIgnoreProject;

        public RelayCommand AddIgnoreProject => _addIgnoreProject ?? (_addIgnoreProject =
            new RelayCommand(AddIgnoreProject_Execute, () => true));

        private void AddIgnoreProject_Execute()
        {
            if (SelectedChange == null) return;
            // Only the file name is stored, so a change in C:\src\A\A.csproj adds A.csproj to the
            // ignore list.
            Settings.VersionCompareSettings.AddProjectToIgnore(System.IO.Path.GetFileName(SelectedChange.Filename));
            ReloadChanges.Execute(null);
        }

        private RelayCommand _addFixedProject;

        public RelayCommand AddFixedProject => _addFixedProject ?? (_addFixedProject =
            new RelayCommand(AddFiexedProject_Execute, () => true));

        private void AddFiexedProject_Execute()
        {
            if (SelectedChange == null) return;
            // As with ignoring, only the file name of the selected change's project is recorded,
            // then the list is reloaded.
            Settings.VersionCompareSettings.AddProjectToFix(System.IO.Path.GetFileName(SelectedChange.Filename));
            ReloadChanges.Execute(null);
        }

        private RelayCommand<CancelEventArgs> _okayButton;

        public RelayCommand<CancelEventArgs> OkayButtonCommand => _okayButton ?? (_okayButton = new
            RelayCommand<CancelEventArgs>(OkayButton_Execute, (args) => true));

        private void OkayButton_Execute(CancelEventArgs args)
        {
            var result = NugetVersionSetter.ApplyChanges(Data);
            if (!ExtensionMethods.ValidateOpResult(result, true))
            {
                // Cancelling the event args keeps the dialog open when applying fails, and nothing
                // is saved.
                args.Cancel = true;
                return;
            }
            var settings = _locator.Main?.MainSettings;
            // If there is no main view model or it has no settings, the applied changes stay but
            // no settings are saved.
            if (settings == null)
            {
                return;
            }

            SettingsHelper.SaveSettings(settings);
		}
	}
}
