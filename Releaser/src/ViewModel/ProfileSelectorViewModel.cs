/*
 * View model for the profile-picking window, where the user picks, manages and syncs XML profile
 * files before the main window opens. Loaded reads the shared-folder setting, loads the profile
 * list and application state, and reselects the last used profile by name. Every command that
 * changes profile files on disk then reassigns Profiles from SettingsHelper.LoadProfiles, so the
 * list shown always comes from a fresh reload. Setting SelectedProfile re-evaluates the enablement
 * of the selection-dependent commands. Okay hands the chosen profile to SettingsHelper and swaps
 * this window for MainWindow, Cancel shuts the application down, and Unloaded saves the chosen
 * name in the background.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommandLine;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Dialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Win32;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using Releaser.View;
using Settings = Releaser.Model.Settings.Settings;

namespace Releaser.ViewModel
{
    public class ProfileSelectorViewModel : ViewModelBase
    {
        #region Bindings

        /// <summary>
        /// Starts as an empty list, not null, so bindings and the import duplicate check have
        /// something to enumerate before Loaded runs.
        /// </summary>
        private List<Profile> _profiles = new List<Profile>();
        /// <summary>
        /// Gets or sets the _profiles.
        /// </summary>
        public List<Profile> Profiles
        {
            get { return _profiles; }
            set
            {
                // Reloads replace the whole list instead of changing it in place, and
                // PropertyChanged fires for the new instance. This setter does not touch
                // SelectedProfile.
                _profiles = value;
                RaisePropertyChanged(() => Profiles);
            }
        }

        private Profile _selectedProfile;
        /// <summary>
        /// Gets or sets the SelectedProfile.
        /// </summary>
        public Profile SelectedProfile
        {
            get { return _selectedProfile; }
            set
            {
                _selectedProfile = value;

                RaisePropertyChanged(() => SelectedProfile);

                // Each command whose CanExecute reads SelectedProfile is notified here. A new
                // selection-dependent command must be added to this list, or its button keeps a
                // stale enabled state. Reading a command property here also creates that command
                // if it did not exist yet.
                RemoveProfile.RaiseCanExecuteChanged();
                ModifyProfile.RaiseCanExecuteChanged();
                Okay.RaiseCanExecuteChanged();

                DuplicateProfile.RaiseCanExecuteChanged();
                ExportProfile.RaiseCanExecuteChanged();

                CopyLocalProfileToRemote.RaiseCanExecuteChanged();
                CopyRemoteProfileToLocal.RaiseCanExecuteChanged();
            }
        }
        
        private bool _sharedProfilesActive = false;
        /// <summary>
        /// Gets or sets the _sharedProfilesActive.
        /// </summary>
        public bool SharedProfilesActive
        {
            get { return _sharedProfilesActive; }
            set
            {
                // The guard skips notification when nothing changed, since Loaded and
                // OpenSystemSettings recompute this flag every time they run.
                if (_sharedProfilesActive == value) return;

                _sharedProfilesActive = value;
                RaisePropertyChanged(() => SharedProfilesActive);
            }
        }

        #region Commands

        private RelayCommand _loaded;
        /// <summary>
        /// Gets the Loaded.
        /// </summary>
        public RelayCommand Loaded
        {
            get { return _loaded ?? (_loaded = new RelayCommand(Loaded_Execute, () => true)); }
        }

        private void Loaded_Execute()
        {
            // Shared profiles count as active only when the path has text. Null, "" and "   " all
            // give false.
            SharedProfilesActive = !string.IsNullOrWhiteSpace(SettingsHelper.SystemSettings.PathToSharedProfiles);

            Profiles = SettingsHelper.LoadProfiles();
            SettingsHelper.LoadAppState();

            // Application state is loaded before the lookup, because the last selected name comes
            // from it. If no profile's Name matches, FirstOrDefault gives null, and the
            // selection-dependent commands stay disabled.
            SelectedProfile = Profiles.FirstOrDefault(x => x.Name == SettingsHelper.ApplicationState?.LastSelectedProfile);
        }

        private RelayCommand _unloaded;
        /// <summary>
        /// Gets the Unloaded.
        /// </summary>
        public RelayCommand Unloaded
        {
            get { return _unloaded ?? (_unloaded = new RelayCommand(Unloaded_Execute, () => true)); }
        }

        private void Unloaded_Execute()
        {
            // The save runs on a thread-pool task that is not awaited, so unloading does not wait
            // for disk I/O. It reads the backing field directly, and a null selection stores a
            // null name.
            Task.Factory.StartNew(() =>
            {
                SettingsHelper.ApplicationState.LastSelectedProfile = _selectedProfile?.Name;
                SettingsHelper.SaveAppState();
            });
        }

        private RelayCommand _cancel;
        /// <summary>
        /// Gets the Cancel.
        /// </summary>
        public RelayCommand Cancel
        {
            get
            {
                return _cancel
                       ?? (_cancel = new RelayCommand(Cancel_Execute, () => true));
            }
        }

        private void Cancel_Execute()
        {
            // Exit code 0 ends the whole application, not just this window.
            Application.Current.Shutdown(0);
        }

        private RelayCommand _okay;
        /// <summary>
        /// Gets the Okay.
        /// </summary>
        public RelayCommand Okay
        {
            get
            {
                // Enabled only for a selected profile whose status is neither LocalInvalid nor
                // RemoteProfile. RemoteProfileNewer passes this check but asks for confirmation in
                // Okay_Execute.
                return _okay
                       ?? (_okay = new RelayCommand(Okay_Execute, () => SelectedProfile != null && SelectedProfile.Status != ProfileStatus.LocalInvalid && SelectedProfile.Status != ProfileStatus.RemoteProfile));
            }
        }

        private void Okay_Execute()
        {
            if (SelectedProfile.Status == ProfileStatus.RemoteProfileNewer)
            {
                var msgResult = DXMessageBox.Show("This is a shared profile. The version found in the shared folder ist newer than the local version. Do you want to continue with the outdated version?", "Newer Version", MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

                if (msgResult != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // The profile is stored in SettingsHelper before MainWindow is created, so it is
            // already in place when the new window starts.
            SettingsHelper.SelectedProfile = SelectedProfile;

            var mainWindow = new MainWindow();
            mainWindow.Show();

            // The main window is shown first, then the first ProfileSelector found is closed. The
            // break stops after one window.
            foreach (var window in Application.Current.Windows)
            {
                if (window is ProfileSelector profileSelector)
                {
                    profileSelector.Close();
                    break;
                }
            }
        }

        private RelayCommand _newProfile;
        /// <summary>
        /// Gets the NewProfile.
        /// </summary>
        public RelayCommand NewProfile
        {
            get
            {
                return _newProfile
                       ?? (_newProfile = new RelayCommand(NewProfile_Execute, () => true));
            }
        }

        private void NewProfile_Execute()
        {
            var dialog = new FormDialog("Add New Profile");
            // The returned textbox is kept so its Text can be read after the dialog closes.
            var name = dialog.AddTextbox("Profile Name");

            if (dialog.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                SettingsHelper.AddProfile(name.Text);
                Profiles = SettingsHelper.LoadProfiles();
            }
        }

        private RelayCommand _modifyProfile;
        /// <summary>
        /// Gets the ModifyProfile.
        /// </summary>
        public RelayCommand ModifyProfile
        {
            get
            {
                return _modifyProfile
                       ?? (_modifyProfile = new RelayCommand(ModifyProfile_Execute, () => SelectedProfile != null));
            }
        }

        private void ModifyProfile_Execute()
        {
            var dialog = new FormDialog("Modify Profile");
            var profilename = dialog.AddTextbox("Profile Name", SelectedProfile.Name);

            if (dialog.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // The old profile and a new Profile built only from the entered name are passed
                // on. The list is then reloaded from disk.
                SettingsHelper.ModifyProfile(SelectedProfile, new Profile(profilename.Text));
                Profiles = SettingsHelper.LoadProfiles();
            }
        }

        private RelayCommand _duplicateProfile;
        /// <summary>
        /// Gets the DuplicateProfile.
        /// </summary>
        public RelayCommand DuplicateProfile
        {
            get
            {
                // This command runs CopyProfile_Execute. Its enablement needs only a selection,
                // whatever the status.
                return _duplicateProfile
                       ?? (_duplicateProfile = new RelayCommand(CopyProfile_Execute, () => SelectedProfile != null));
            }
        }

        private void CopyProfile_Execute()
        {
            try
            {
                var dialog = new FormDialog("Select Name", "Please enter the name of the copied profile:");
                var profilename = dialog.AddTextbox("New Profile Name", $"{SelectedProfile.Name} (Copy)");

                if (dialog.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // The copy goes in the same folder as the source, named from the entered text
                    // plus ".xml". For example, a source at C:\P\Build.xml with the default text
                    // gives C:\P\Build (Copy).xml.
                    var newPath = Path.Combine(Path.GetDirectoryName(SelectedProfile.FullPath), profilename.Text + ".xml");
                    // An existing file stops the copy with a message, so another profile is never
                    // overwritten. File.Copy without the overwrite flag would throw in that case
                    // anyway.
                    if (File.Exists(newPath))
                    {
                        DXMessageBox.Show("Profile already exists!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    File.Copy(SelectedProfile.FullPath, newPath);

                    Profiles = SettingsHelper.LoadProfiles();
                }
            }
            catch (Exception e)
            {
                // Any exception from the dialogs or file operations is shown in an
                // ExceptionDialog. Its QuitEvent handler closes only that dialog, so the
                // application keeps running.
                var exceptionDialog = new ExceptionDialog(e);
                exceptionDialog.QuitEvent += dialog => dialog.Close();
                exceptionDialog.ShowDialog();
            }
        }

        private RelayCommand _removeProfile;
        /// <summary>
        /// Gets the RemoveProfile.
        /// </summary>
        public RelayCommand RemoveProfile
        {
            get
            {
                return _removeProfile
                       ?? (_removeProfile = new RelayCommand(RemoveProfile_Execute, () => SelectedProfile != null));
            }
        }

        private void RemoveProfile_Execute()
        {
            if (DXMessageBox.Show($"Are you sure you want to delete profile {SelectedProfile.Name}?", "Confirm Delete", 
                MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                SettingsHelper.DeleteProfile(SelectedProfile);
                Profiles = SettingsHelper.LoadProfiles();
            }
        }

        private RelayCommand _exportProfile;
        /// <summary>
        /// Gets the ExportProfile.
        /// </summary>
        public RelayCommand ExportProfile
        {
            get
            {
                return _exportProfile
                       ?? (_exportProfile = new RelayCommand(ExportProfile_Execute, () => SelectedProfile != null && SelectedProfile.Status != ProfileStatus.LocalInvalid && SelectedProfile.Status != ProfileStatus.RemoteProfile));
            }
        }

        private void ExportProfile_Execute()
        {
            try
            {
                // The save dialog suggests the profile's current file name. The copy passes
                // overwrite true because SaveFileDialog asks before overwriting by default.
                var saveFileDialog = new SaveFileDialog { FileName = Path.GetFileName(SelectedProfile.FullPath) };
                if (saveFileDialog.ShowDialog() == true)
                {
                    File.Copy(SelectedProfile.FullPath, saveFileDialog.FileName, true);
                }
            }
            catch (Exception e)
            {
                var exceptionDialog = new ExceptionDialog(e);
                exceptionDialog.QuitEvent += dialog => dialog.Close();
                exceptionDialog.ShowDialog();
            }
        }

        private RelayCommand _importProfile;
        /// <summary>
        /// Gets the ImportProfile.
        /// </summary>
        public RelayCommand ImportProfile
        {
            get
            {
                return _importProfile
                       ?? (_importProfile = new RelayCommand(ImportProfile_Execute, () => true));
            }
        }

        private void ImportProfile_Execute()
        {
            try
            {
                var openFileDialog = new OpenFileDialog { Filter = "Configurations|*.xml" };
                if (openFileDialog.ShowDialog() == true)
                {
                    var deserializer = new SerializeHelper.Deserializer();
                    // The file is deserialized as Settings only to check that it can be read. The
                    // result is not used beyond Successful, and the original file is copied
                    // unchanged below.
                    deserializer.OpenFromXml<Settings>(Path.GetDirectoryName(openFileDialog.FileName), Path.GetFileName(openFileDialog.FileName), out var result);

                    if (!result.Successful)
                    {
                        DXMessageBox.Show($"Config file could not be read:\n{result.Error}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Profiles are matched by file name only. Because of the short-circuit &&, the
                    // overwrite prompt appears only when a file of that name already exists, and
                    // any answer but Yes cancels the import.
                    if (Profiles.Select(x => Path.GetFileName(x.FullPath)).Any(x => Path.GetFileName(openFileDialog.FileName) == x) &&
                        DXMessageBox.Show("Profile already exists, overwrite?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                    
                    // Overwrite is true because a clash was either absent or confirmed above. The
                    // file keeps its original name inside ProfilesPath.
                    File.Copy(openFileDialog.FileName, Path.Combine(SettingsHelper.ProfilesPath, Path.GetFileName(openFileDialog.FileName)), true);
                    Profiles = SettingsHelper.LoadProfiles();
                }
            }
            catch (Exception e)
            {
                var exceptionDialog = new ExceptionDialog(e);
                exceptionDialog.QuitEvent += dialog => dialog.Close();
                exceptionDialog.ShowDialog();
            }
        }

        private RelayCommand _copyRemoteProfileToLocal;
        /// <summary>
        /// Gets the CopyRemoteProfileToLocal.
        /// </summary>
        public RelayCommand CopyRemoteProfileToLocal
        {
            get
            {
                return _copyRemoteProfileToLocal
                       ?? (_copyRemoteProfileToLocal = new RelayCommand(CopyRemoteProfileToLocal_Execute, () => SelectedProfile != null && SelectedProfile.Status != ProfileStatus.None && SelectedProfile.Status != ProfileStatus.RemoteInvalid && SelectedProfile.RemoteProfile != null));
            }
        }

        private void CopyRemoteProfileToLocal_Execute()
        {
            try
            {
                // A RemoteProfile status means there is no local file yet, so the remote file is
                // simply copied into ProfilesPath as Name.xml and the method returns. Every other
                // status takes the archive-and-replace path below.
                if (SelectedProfile.Status == ProfileStatus.RemoteProfile)
                {
                    if (DXMessageBox.Show("Do you want to copy the remote profile to your local profiles?", "Copy Profile",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        var localPath = Path.Combine(SettingsHelper.ProfilesPath, SelectedProfile.Name + ".xml");

                        File.Copy(SelectedProfile.RemoteFullPath , localPath, true);
                        Profiles = SettingsHelper.LoadProfiles();

                        DXMessageBox.Show("Profile copied to " + localPath);
                    }

                    return;
                }

                if (DXMessageBox.Show($"Do you want to copy the remote profile to your local profiles and overwrite your existing profile {SelectedProfile.Name}?", "Copy Profile",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // CreateDirectory does nothing if the folder already exists. The archive name
                    // is a timestamp in yyyyMMdd_HHmmss form, then the profile name, then a fixed
                    // suffix.
                    Directory.CreateDirectory(SettingsHelper.ProfilesArchivePath);
                    // The local file is archived before it is overwritten, so its old contents
                    // survive. This copy has no overwrite flag: if it throws, the replacement
                    // below never runs and the local file stays as it was.
                    File.Copy(SelectedProfile.FullPath, Path.Combine(SettingsHelper.ProfilesArchivePath, $"{DateTime.Now:yyyyMMdd_HHmmss}-{SelectedProfile.Name}-ReplacedWithNewerShared.xml"));
                    File.Copy(SelectedProfile.RemoteFullPath, SelectedProfile.FullPath, true);

                    DXMessageBox.Show("Profile copied to " + SelectedProfile.FullPath);

                    Profiles = SettingsHelper.LoadProfiles();
                }
            }
            catch (Exception e)
            {
                var exceptionDialog = new ExceptionDialog(e);
                exceptionDialog.QuitEvent += dialog => dialog.Close();
                exceptionDialog.ShowDialog();
            }
        }

        private RelayCommand _copyLocalProfileToRemote;
        /// <summary>
        /// Gets the CopyLocalProfileToRemote.
        /// </summary>
        public RelayCommand CopyLocalProfileToRemote
        {
            get
            {
                return _copyLocalProfileToRemote
                       ?? (_copyLocalProfileToRemote = new RelayCommand(CopyLocalProfileToRemote_Execute, () => SelectedProfile?.LocalProfile != null));
            }
        }

        private void CopyLocalProfileToRemote_Execute()
        {
            try
            {
                // The known remote path is used if there is one. Otherwise the path is built as
                // shared folder plus Name.xml. A null shared path makes Path.Combine throw, and
                // the catch below shows that error.
                var remotePath = SelectedProfile.RemoteFullPath ?? Path.Combine(SettingsHelper.SystemSettings.PathToSharedProfiles, SelectedProfile.Name + ".xml");

                if (File.Exists(remotePath))
                {
                    // The prompt reads RemoteProfile.LastSaved. It is only shown when a file exists at
                    // the remote path; a file that could not be read as a profile shows no date.
                    if (DXMessageBox.Show($"Remote profile {SelectedProfile.Name} already exist with last changed on {SelectedProfile.RemoteProfile?.LastSaved}, do you want to update it?", "Update?",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }


                // Overwrite is true because the target either did not exist or the user confirmed
                // the update.
                File.Copy(SelectedProfile.FullPath, remotePath, true);

                Profiles = SettingsHelper.LoadProfiles();
                DXMessageBox.Show("Profile copied to " + remotePath);
            }
            catch (Exception e)
            {
                var exceptionDialog = new ExceptionDialog(e);
                exceptionDialog.QuitEvent += dialog => dialog.Close();
                exceptionDialog.ShowDialog();
            }
        }

        private RelayCommand _openProfilesFolder;
        /// <summary>
        /// Gets the OpenProfilesFolder.
        /// </summary>
        public RelayCommand OpenProfilesFolder
        {
            get
            {
                return _openProfilesFolder
                       ?? (_openProfilesFolder = new RelayCommand(OpenProfilesFolder_Execute, () => true));
            }
        }

        private void OpenProfilesFolder_Execute()
        {
            // Opens Windows Explorer with the profiles folder passed as its argument.
            System.Diagnostics.Process.Start("explorer.exe", SettingsHelper.ProfilesPath);
        }

        private RelayCommand _openSystemSettings;
        /// <summary>
        /// Gets the OpenSystemSettings.
        /// </summary>
        public RelayCommand OpenSystemSettings
        {
            get
            {
                return _openSystemSettings
                       ?? (_openSystemSettings = new RelayCommand(OpenSystemSettings_Execute, () => true));
            }
        }

        private void OpenSystemSettings_Execute()
        {
            // The settings view model comes from the MvvmLight SimpleIoc default container and is
            // set as the dialog's DataContext.
            var viewModel = SimpleIoc.Default.GetInstance<SystemSettingsViewModel>();
            var systemSettings = new SystemSettingsView
            {
                DataContext = viewModel
            };
            // ShowDialog blocks until the dialog closes, and its result is ignored. The shared
            // flag and profile list below are refreshed after both OK and Cancel, which picks up
            // any change to the shared folder path.
            systemSettings.ShowDialog(MessageBoxButton.OKCancel);

            SharedProfilesActive = !string.IsNullOrWhiteSpace(SettingsHelper.SystemSettings.PathToSharedProfiles);
            Profiles = SettingsHelper.LoadProfiles();
        }

        #endregion

        #endregion

    }
}
