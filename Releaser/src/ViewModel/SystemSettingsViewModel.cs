/*
 * Edits the system-wide settings, chiefly the list of path variables, in a dialog. Loaded takes a
 * deep clone of SettingsHelper.SystemSettings, so edits, default reloads, additions and deletions
 * touch only the copy until OK writes it back and saves it. Add and modify both go through
 * ManagePathVariable, which shows a form and changes the list only when the form is confirmed.
 * Modify and delete are enabled only while a path variable is selected.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using EAS.DevExpressGenericDialogs.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Releaser.Helper;
using Releaser.Model.Settings;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Releaser.ViewModel
{
    public class SystemSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the working copy set by Loaded; the other commands read it, so Loaded must run
        /// first.
        /// </summary>
        private SystemSettings _systemSettings;
        private PathVariable _selectedPathVariable;

        private RelayCommand _addPathVariable;

        private RelayCommand _modifyPathVariable;

        private RelayCommand _deletePathVariable;

        private RelayCommand _loaded;

        private RelayCommand<CancelEventArgs> _okButtonClick;

        private RelayCommand _loadGeneralSettingsDefaults;

        private RelayCommand _loadSigningSettingsDefaults;

        public SystemSettings SystemSettings
        {
            get => _systemSettings;
            set
            {
                if (_systemSettings == value)
                {
                    return;
                }

                _systemSettings = value;
                RaisePropertyChanged(()=>SystemSettings);
            }
        }

        public PathVariable SelectedPathVariable
        {
            get => _selectedPathVariable;
            set
            {
                if (_selectedPathVariable == value)
                {
                    return;
                }

                _selectedPathVariable = value;
                RaisePropertyChanged(() => SelectedPathVariable);
            }
        }

        public RelayCommand AddPathVariable => _addPathVariable ?? (_addPathVariable =
            new RelayCommand(AddPathVariable_Execute, () => true));

        private void AddPathVariable_Execute()
        {
            ManagePathVariable(null);
        }

        public RelayCommand ModifyPathVariable => _modifyPathVariable ?? (_modifyPathVariable =
            new RelayCommand(ModifyPathVariable_Execute, ()=> SelectedPathVariable != null));

        private void ModifyPathVariable_Execute()
        {
            ManagePathVariable(SelectedPathVariable);
        }

        public RelayCommand DeletePathVariable => _deletePathVariable ?? (_deletePathVariable =
            new RelayCommand(DeletePathVariable_Execute, () => SelectedPathVariable != null));

        private void DeletePathVariable_Execute()
        {
            // The variable is removed only when the user answers Yes; any other answer leaves the
            // list unchanged.
            if (DXMessageBox.Show(
                    "Do you realy want to delete " + SelectedPathVariable.Name + "?", "Confirm",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                SystemSettings.PathVariables.Remove(SelectedPathVariable);
            }
        }

        public RelayCommand Loaded => _loaded ?? (_loaded = new RelayCommand(Loaded_Execute, () => true));

        private void Loaded_Execute()
        {
            // Cloning keeps the shared settings untouched if the dialog is closed without OK.
            SystemSettings = SettingsHelper.SystemSettings.DeepClone();
        }

        public RelayCommand<CancelEventArgs> OkButtonClick => _okButtonClick ?? (_okButtonClick =
            new RelayCommand<CancelEventArgs>(OkButtonClick_Execute, args => true));

        private void OkButtonClick_Execute(CancelEventArgs obj)
        {
            // The edited copy replaces the shared settings before they are saved.
            SettingsHelper.SystemSettings = SystemSettings;
            SettingsHelper.SaveSystemSettings();
        }

        public RelayCommand LoadGeneralSettingsDefaults => _loadGeneralSettingsDefaults ?? (_loadGeneralSettingsDefaults =
            new RelayCommand(LoadGeneralSettingsDefaults_Execute, () => true));

        private void LoadGeneralSettingsDefaults_Execute()
        {
            SystemSettings.LoadGeneralSettingsDefaults();
        }

        public RelayCommand LoadSigningSettingsDefaults => _loadSigningSettingsDefaults ?? (_loadSigningSettingsDefaults =
            new RelayCommand(LoadSigningSettingsDefaults_Execute, () => true));

        private void LoadSigningSettingsDefaults_Execute()
        {
            SystemSettings.LoadSigningSettingsDefaults();
        }

        private void ManagePathVariable(PathVariable pathVariable)
        {
            // A null argument means a new variable, so mode becomes create and the text reads Here
            // you can create a path variable; the title stays Add Path Variable in both modes.
            var mode = pathVariable == null ? "create" : "modify";
            var dialog = new FormDialog("Add Path Variable", $"Here you can {mode} a path variable. These Variables can be used to generalize paths like(C:\\Quelltext). All variables are used like this : $QUELLTEXTE$");

            var desc = dialog.AddTextbox("Description", pathVariable?.Description, null, null, 200);

            var name = dialog.AddTextbox("Name", pathVariable?.Name, "The Name to be used to replace", null, 200);
            // Upper casing turns typed letters into capitals, so typing quelltexte gives
            // QUELLTEXTE.
            name.TextEdit.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;

            // The folder path is marked as necessary, and the width 200 matches the two text
            // boxes.
            var value = dialog.AddPathSelector("Value", PathSelectorType.Folder, pathVariable?.Value, "The value to be inserted", isNecessary: true, defaultWidth: 200);

            if (dialog.ShowDialog() == MessageBoxResult.OK)
            {
                // Fields are written only after OK, so cancelling leaves an existing variable as
                // it was; when modifying, the existing object is changed in place.
                var pv = pathVariable ?? new PathVariable();
                pv.Description = desc.Text;
                pv.Name = name.Text;
                pv.Value = value.Path;

                if (pathVariable != null)
                {
                    // The edited object is the one already in the list, so its index is looked up
                    // and the same object is stored back at that position.
                    var index = SystemSettings.PathVariables.IndexOf(pv);
                    SystemSettings.PathVariables[index] = pathVariable;
                }
                else
                {
                    // A new variable is appended at the end of the list.
                    SystemSettings.PathVariables.Add(pv);
                }
            }
        }
    }
}
