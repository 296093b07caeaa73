/*
 * Backs the signing settings page by editing the SigningSettings object held in the shared
 * settings. The object is created on first read if it is missing. The page manages two lists,
 * static files and auto-sign folders, and each list has add, modify and remove commands. The two
 * selection properties decide when modify and remove can run. Add and modify both go through one
 * dialog method per list: it fills a form from the chosen item, or leaves it blank for a new one,
 * and on OK writes the values back, then selects the saved item. TryAutoFill puts defaults only
 * into fields that are still empty.
 */
using System.Linq;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using DevExpress.Xpf.Core;
using Releaser.Helper;
using Releaser.Model.Settings;

namespace Releaser.ViewModel
{
    public class SettingsSigningViewModel : ViewModelBase
    {
        /// <summary>
        /// This view model's own locator instance; every read or write of Settings goes through
        /// Locator.Settings.Settings.
        /// </summary>
        public readonly ViewModelLocator Locator = new ViewModelLocator();

        /// <summary>
        /// Gets or sets the Settings property.
        /// </summary>
        public SigningSettings Settings
        {
            // The ??= stores a new empty SigningSettings in the shared settings when none exists,
            // so the commands below never see null here. A plain read can therefore change the
            // settings object on first access.
            get => Locator.Settings.Settings.SigningSettings ??= new SigningSettings();
            set
            {
                Locator.Settings.Settings.SigningSettings = value;
                // Raised after the replacement so bound controls re-read the whole object, as
                // happens after ClearSettings.
                RaisePropertyChanged(nameof(Settings));
            }
        }

        private StaticSignFile _selectedStaticSignFile;

        public StaticSignFile SelectedStaticSignFile
        {
            get => _selectedStaticSignFile;
            set
            {
                _selectedStaticSignFile = value;
                RaisePropertyChanged(() => SelectedStaticSignFile);
                // Modify and remove depend on a selection, so their CanExecute is re-queried on
                // each change and bound buttons update their enabled state.
                ModifyStaticSignFile.RaiseCanExecuteChanged();
                RemoveStatigSignFile.RaiseCanExecuteChanged();
            }
        }

        private FolderToSign _selectedFolderToSign;

        public FolderToSign SelectedFolderToSign
        {
            get => _selectedFolderToSign;
            set
            {
                _selectedFolderToSign = value;
                RaisePropertyChanged(() => SelectedFolderToSign);
                // Same pattern as the static file selection, for the folder commands.
                ModifyAutoSingFolder.RaiseCanExecuteChanged();
                RemoveAutoSignFolder.RaiseCanExecuteChanged();
            }
        }

        private RelayCommand _tryAutoFill;

        /// <summary>
        /// Built once on first access and cached; it can always execute.
        /// </summary>
        public RelayCommand TryAutoFill => _tryAutoFill ??= new RelayCommand(
            TryAutoFill_Execute,
            () => { return true; });

        private void TryAutoFill_Execute()
        {
            // Each field keeps any non-blank value, and only a null, empty or whitespace value
            // gets the built-in default, so running this twice changes nothing the second time.
            Settings.SignToolParameters = !string.IsNullOrWhiteSpace(Settings.SignToolParameters)
                ? Settings.SignToolParameters
                : "  sign /a /tr http://rfc3161timestamp.globalsign.com/advanced /td SHA256";
            Settings.SignToolPath = !string.IsNullOrWhiteSpace(Settings.SignToolPath)
                ? Settings.SignToolPath
                : @"C:\Program Files (x86)\Windows Kits\10\bin\10.0.17763.0\x64\signtool.exe";

            // A default folder is added only when the list is null or empty, so once any folder
            // exists no further default entry is added.
            if (Settings.FoldesToSign is null || !Settings.FoldesToSign.Any())
            {
                // Example: a versioning file path of C:\Rel\version.txt gives the folder C:\Rel,
                // added as active. A blank path adds nothing and leaves the list null or empty.
                var releasesPath = Locator.Settings.Settings.FilePathForVersioning;
                if (!string.IsNullOrWhiteSpace(releasesPath))
                {
                    if (Settings.FoldesToSign == null)
                    {
                        // The list is created only here, right before the first add.
                        Settings.FoldesToSign = new();
                    }
                    Settings.FoldesToSign.Add(new FolderToSign
                    {
                        Path = System.IO.Path.GetDirectoryName(releasesPath),
                        Name = "Releases Path",
                        Active = true
                    });
                }
            }
        }

        private RelayCommand _clearSettings;

        public RelayCommand ClearSettings => _clearSettings ??= new RelayCommand(
            ClearSettings_Execute,
            () => { return true; });

        private void ClearSettings_Execute()
        {
            // Goes through the setter, so the shared settings get a fresh empty object and the
            // change notification fires; both lists and all tool settings are dropped with the old
            // object.
            Settings = new SigningSettings();
        }

        private RelayCommand _addStaticFileToSign;

        public RelayCommand AddStaticFileToSign => _addStaticFileToSign ??= new RelayCommand(
            AddStaticFileToSign_Execute,
            () => { return true; });

        private void AddStaticFileToSign_Execute()
        {
            // Passing null opens the dialog blank, and OK then appends a new entry.
            ManageStaticFiles(null);
        }

        private RelayCommand _modifyStaticSignFile;

        public RelayCommand ModifyStaticSignFile => _modifyStaticSignFile ??= new RelayCommand(
            ModifyStaticSignFile_Execute,
            () => { return SelectedStaticSignFile is not null; });

        private void ModifyStaticSignFile_Execute()
        {
            // Runs only with a selection, since CanExecute requires SelectedStaticSignFile.
            ManageStaticFiles(SelectedStaticSignFile);
        }

        private RelayCommand _removeStatigSignFile;

        public RelayCommand RemoveStatigSignFile => _removeStatigSignFile ??= new RelayCommand(
            RemoveStatigSignFile_Execute,
            () => { return SelectedStaticSignFile is not null; });

        private void RemoveStatigSignFile_Execute()
        {
            // The default button is No, so only an explicit Yes removes the item; the message
            // shows the item through its ToString.
            if (DXMessageBox.Show(
                    $"Are you sure you want to delete the static file {SelectedStaticSignFile}?", 
                    "Confirm Delete",
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Warning, 
                    MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Settings.StaticSignFiles.Remove(SelectedStaticSignFile);
            }
        }

        private RelayCommand _addAutoSignFolder;

        public RelayCommand AddAutoSignFolder => _addAutoSignFolder ??= new RelayCommand(
            AddAutoSignFolder_Execute,
            () => { return true; });

        private void AddAutoSignFolder_Execute()
        {
            ManageAutoSignFolder(null);
        }

        private RelayCommand _modifyAutoSingFolder;

        public RelayCommand ModifyAutoSingFolder => _modifyAutoSingFolder ??= new RelayCommand(
            ModifyAutoSingFolder_Execute,
            () => { return SelectedFolderToSign is not null; });

        private void ModifyAutoSingFolder_Execute()
        {
            ManageAutoSignFolder(SelectedFolderToSign);
        }

        private RelayCommand _removeAutoSignFolder;

        public RelayCommand RemoveAutoSignFolder => _removeAutoSignFolder ??= new RelayCommand(
            RemoveAutoSignFolder_Execute,
            () => { return SelectedFolderToSign is not null; });

        private void RemoveAutoSignFolder_Execute()
        {
            // Same confirmation flow as for static files, with No as the default answer.
            if (DXMessageBox.Show(
                    $"Are you sure you want to delete the folder {SelectedFolderToSign}?", 
                    "Confirm Delete",
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Warning, 
                    MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Settings.FoldesToSign.Remove(SelectedFolderToSign);
            }
        }

        /// <summary>
        /// Shows the static file form seeded from signFile, or blank when it is null. On OK it
        /// writes the values into that same instance or into a new one that is appended, then
        /// selects the result. Cancel leaves everything untouched.
        /// </summary>
        private void ManageStaticFiles (StaticSignFile signFile)
        {
            //Show Dialog for changing settings
            var dialog = new FormDialog("Manage Static Sign File", "Here you can add/modify files to be signed");
            
            // For a new file the checkbox starts off, the path empty and the sign time set to
            // Build.
            var checkAct = dialog.AddCheckbox("Active", signFile?.Active ?? false);
            var path = dialog.AddPathSelector("SourceFile", PathSelectorType.File, signFile?.FilePath, "The Path to the file", sampleWidth: 400);
            var signingTime = dialog.AddEnumCombobox<SigningTime>("Sign Time", signFile?.SigningTime ?? Model.Settings.SigningTime.Build);

            var showdialog = dialog.ShowDialog();
            if (showdialog == MessageBoxResult.OK)
            {
                // When editing, this is the same instance as signFile, so the assignments below
                // change the listed object in place; only a new entry gets a fresh object.
                var newSignFile = signFile ?? new();
                // Only an explicit true counts as active; any other value, such as a null state,
                // gives false.
                newSignFile.Active = checkAct.Checked == true;
                newSignFile.SigningTime = (Model.Settings.SigningTime) signingTime.SelectedItem;
                // Variables in the chosen path are replaced before storing, so the saved path is
                // the expanded one.
                newSignFile.FilePath = ReplacementHelper.ReplaceVariables(path.Path);

                // Editing passes the same object as both old and new item to ReplaceDirectly; a
                // new item is appended after the list is created if it is null.
                if (signFile != null)
                {
                    //Remove directly for preview changing
                    Settings.StaticSignFiles.ReplaceDirectly(signFile, newSignFile);
                }
                else
                {
                    Settings.StaticSignFiles ??= new();
                    Settings.StaticSignFiles.Add(newSignFile);
                }
                // Going through the setter also refreshes the modify and remove commands for the
                // saved item.
                SelectedStaticSignFile = newSignFile;
            }
        }

        /// <summary>
        /// Folder counterpart of ManageStaticFiles, with the same seed, save and select flow and
        /// the extra name, file type, exclude and unsigned-only fields.
        /// </summary>
        private void ManageAutoSignFolder (FolderToSign signFolder)
        {
            //Show Dialog for changing settings
            var dialog = new FormDialog("Manage Auto Sign Folder", "Here you can add/modify folders to be signed");

            var checkAct = dialog.AddCheckbox("Active", signFolder?.Active ?? false);
            var signingTime = dialog.AddEnumCombobox<SigningTime>("Sign Time", signFolder?.SigningTime ?? Model.Settings.SigningTime.Build);
            var name = dialog.AddTextbox("Description", signFolder?.Name, sampleWidth: 400);
            var path = dialog.AddPathSelector("Path", PathSelectorType.Folder, signFolder?.Path, "The Path to be auto signed", sampleWidth: 400);
            var exts = dialog.AddTextbox("Filetypes(CSV)", signFolder?.FileTypes, "The filetypes to be signed (e.g. *.exe,*.dll)", sampleWidth: 400);
            var excludes = dialog.AddTextbox("Excludes(CSV)", signFolder?.Excludes, "This files will be excluded. (*.dll)", sampleWidth: 400);
            var checkUnSigned = dialog.AddCheckbox("Only Unsigned", signFolder?.OnlyUnsigned ?? false, "Sign only unsigned files");
            // Only placeholder text while the box is empty; an empty entry is still saved as
            // whatever Text returns.
            exts.TextEdit.NullText = "Default (*.exe,*.dll)";
            
            var showdialog = dialog.ShowDialog();
            if (showdialog == MessageBoxResult.OK)
            {
                var newSignFolder = signFolder ?? new();
                newSignFolder.Active = checkAct.Checked == true;
                // Only the path gets variable replacement; name, file types and excludes are
                // stored as typed.
                newSignFolder.Path = ReplacementHelper.ReplaceVariables(path.Path);
                newSignFolder.FileTypes = exts.Text;
                newSignFolder.Name = name.Text;
                newSignFolder.OnlyUnsigned = checkUnSigned.Checked == true;
                newSignFolder.Excludes = excludes.Text;
                newSignFolder.SigningTime = (Model.Settings.SigningTime)signingTime.SelectedItem;

                if (signFolder != null)
                {
                    //Remove directly for preview changing
                    Settings.FoldesToSign.ReplaceDirectly(signFolder, newSignFolder);
                }
                else
                {
                    Settings.FoldesToSign ??= new();
                    Settings.FoldesToSign.Add(newSignFolder);
                }
                SelectedFolderToSign = newSignFolder;
            }
        }
    }
}
