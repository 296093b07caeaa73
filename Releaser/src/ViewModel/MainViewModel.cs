/*
 * Drives the main window of a release build tool. When the view loads it reads a settings profile
 * and turns it into three checklists of pre-build, build and post-build actions. It restores the
 * ticks from the profile and writes the user's ticks back into it whenever they change.
 * FillActions builds the lists from the features the settings enable, GetSelections ticks the
 * items the settings mark as on, and SetSelections reverses that mapping and saves; GetSelections
 * picks its items out of the freshly built lists, so it runs after FillActions. The IsInitializing
 * flag stops SettingsChanged and SetSelections from saving while Loaded restores state and after
 * UnLoaded. StartProcess syncs the ticks, runs the build, shows the result and log, writes a log
 * file and records the run in the settings; the other commands open dialogs, clean solution
 * folders, toggle nuget debugging and open folders.
 */
using DevExpress.Xpf.Core;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Helper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using MoreLinq;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using Releaser.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Releaser.ViewModel
{
    /// <summary>
    /// Builds on the MvvmLight ViewModelBase, which supplies RaisePropertyChanged for the setters
    /// below and MessengerInstance for the window messages sent by SwitchProfile and
    /// StartNugetVersionSetter.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// The loaded profile, null until Loaded assigns it; the StartProcess command can only
        /// execute once it is set.
        /// </summary>
        private Releaser.Model.Settings.Settings _mainSettings;

        /// <summary>
        /// Backing field of the nuget debugging toggle; ToogleNugetDebugging reads it and may force
        /// it back to false.
        /// </summary>
        private bool _nugetDebugEnabled;

        /// <summary>
        /// Each stage pairs an item collection built by FillActions with a List&lt;object&gt; of
        /// ticked items; the object-typed list can be bound by a multi-select view, while the typed
        /// Selected...Actions wrappers filter it.
        /// </summary>
        private ObservableCollection<ReleaserAction> _preBuildActions;
        private List<object> _selectedPreBuildActionObjects;

        private ObservableCollection<ReleaserAction> _buildActions;
        private List<object> _selectedBuildActionObjects;

        private ObservableCollection<ReleaserAction> _postBuildActions;
        private List<object> _selectedPostBuildActionObjects;

        /// <summary>
        /// True while Loaded restores state and again after UnLoaded; while set, SetSelections and
        /// SettingsChanged return without touching or saving the settings, so half-restored values
        /// are never written back.
        /// </summary>
        public bool IsInitializing { get; set; }

        /// <summary>
        /// No equality check: assigning the same instance still raises PropertyChanged, which
        /// StartProcess relies on to refresh bindings after it changes properties inside the
        /// object.
        /// </summary>
        public Releaser.Model.Settings.Settings MainSettings
        {
            get { return _mainSettings; }
            set
            {
                _mainSettings = value;
                RaisePropertyChanged(() => MainSettings);
            }
        }

        /// <summary>
        /// Returns early on an unchanged value, so bindings are notified only of real changes.
        /// </summary>
        public bool NugetDebugEnabled
        {
            get { return _nugetDebugEnabled; }
            set
            {
                if(_nugetDebugEnabled == value)
                    return;
                _nugetDebugEnabled = value;
                RaisePropertyChanged(() => NugetDebugEnabled);
            }
        }

        /// <summary>
        /// Replaced as a whole by FillActions each time the settings are loaded or edited, never
        /// modified in place.
        /// </summary>
        public ObservableCollection<ReleaserAction> PreBuildActions
        {
            get => _preBuildActions;
            set
            {
                _preBuildActions = value;
                RaisePropertyChanged(() => PreBuildActions);
            }
        }

        /// <summary>
        /// Replaced as a whole, so the view gets a new list and a change notification each time
        /// GetSelections runs.
        /// </summary>
        public List<object> SelectedPreBuildActionObjects
        {
            get { return _selectedPreBuildActionObjects; }
            set
            {
                _selectedPreBuildActionObjects = value;
                RaisePropertyChanged(() => SelectedPreBuildActionObjects);
            }
        }

        /// <summary>
        /// Typed view over the pre-build selection: the getter keeps only ReleaserAction items from
        /// the object list and yields null when that list is null; the setter wraps each action as
        /// object and replaces the list, raising the notification of SelectedPreBuildActionObjects.
        /// </summary>
        public List<ReleaserAction> SelectedPreBuildActions
        {
            get => SelectedPreBuildActionObjects?.OfType<ReleaserAction>().ToList();
            set => SelectedPreBuildActionObjects = value.Select(x => (object)x).ToList();
        }

        public ObservableCollection<ReleaserAction> BuildActions
        {
            get => _buildActions;
            set
            {
                _buildActions = value;
                RaisePropertyChanged(() => BuildActions);
            }
        }

        public List<object> SelectedBuildActionObjects
        {
            get { return _selectedBuildActionObjects; }
            set
            {
                _selectedBuildActionObjects = value;
                RaisePropertyChanged(() => SelectedBuildActionObjects);
            }
        }

        /// <summary>
        /// Same typed wrapper as for pre-build, over SelectedBuildActionObjects.
        /// </summary>
        public List<ReleaserAction> SelectedBuildActions
        {
            get => SelectedBuildActionObjects?.OfType<ReleaserAction>().ToList();
            set => SelectedBuildActionObjects = value.Select(x => (object)x).ToList();
        }

        public ObservableCollection<ReleaserAction> PostBuildActions
        {
            get => _postBuildActions;
            set
            {
                _postBuildActions = value;
                RaisePropertyChanged(() => PostBuildActions);
            }
        }

        public List<object> SelectedPostBuildActionObjects
        {
            get { return _selectedPostBuildActionObjects; }
            set
            {
                _selectedPostBuildActionObjects = value;
                RaisePropertyChanged(() => SelectedPostBuildActionObjects);
            }
        }

        /// <summary>
        /// Same typed wrapper as for pre-build, over SelectedPostBuildActionObjects.
        /// </summary>
        public List<ReleaserAction> SelectedPostBuildActions
        {
            get => SelectedPostBuildActionObjects?.OfType<ReleaserAction>().ToList();
            set => SelectedPostBuildActionObjects = value.Select(x => (object)x).ToList();
        }

        /// <summary>
        /// Created lazily on first access; CanExecute depends on MainSettings, so OpenSettings
        /// calls RaiseCanExecuteChanged on it after replacing the settings.
        /// </summary>
        private RelayCommand _startProcess;
        public RelayCommand StartProcess => _startProcess
                                            ?? (_startProcess = new RelayCommand(StartProcess_Execute,
                                                () => MainSettings != null));

        /// <summary>
        /// Runs a whole build: pushes the ticked actions into the settings, hands the settings to
        /// BuildProcessHelper, optionally sends mail, shows the result with a prompt for the full
        /// log, writes the log file and stores the run as CurrentBuild. Any exception ends in a
        /// message box that includes the log gathered so far.
        /// </summary>
        private void StartProcess_Execute()
        {
            // Runs first so the settings the build reads match what is ticked in the three lists;
            // it also saves them.
            SetSelections();
            // This one log is passed to the build and to the mail helper, and its entries feed
            // both dialogs and the written log file.
            var loghelper = new LogHelper();
            try
            {
                // Guards direct calls; the command's CanExecute already blocks null settings.
                if(MainSettings == null)
                    return;

                // The stopwatch runs from here until after the dialogs and the log file write, so
                // the stored BuildDuration includes the time the result dialogs were open.
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                // version is an out value filled by the build and stored later as
                // CurrentBuild.Version.
                var result = BuildProcessHelper.Build(MainSettings, loghelper, out var version);
                                
                Thread.Sleep(1000);
                ThreadingHelper.HideLoadingbar();
                ThreadingHelper.HideLoadingbar();
                ThreadingHelper.HideLoadingbar();

                // Mail goes out only when NotifyEmail is true; a missing EmailNotificationSettings
                // counts as false through the ?? fallback. NotifyEmail was just refreshed from the
                // ticked email action by SetSelections.
                if((MainSettings.EmailNotificationSettings?.NotifyEmail ?? false))
                    NotificationHelper.NotifyWithEmail(MainSettings, result, loghelper);

                // Both branches ask whether to open the detailed log; a Yes sets this flag, and
                // the single ExtendedLogDialog below then shows every entry.
                var showDetails = false;
                if(result.Successful)
                {
                    // The short dialog gets only the error, warning and success entries of the log
                    // and is owned by the main window.
                    if(new MessageWithLogDialog("Build successfull",
                        "A more detailed log is also available, do you want to open it?",
                        loghelper.GetLogEntries(true, LogType.Error, LogType.Warning, LogType.Success), SystemIcons.Information, Application.Current.MainWindow).Dialog.ShowDialog(MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        showDetails = true;
                }
                else
                {
                    // Added before the dialog opens, so the short message appears as an error and
                    // the detailed message with the default type in the dialog, the detailed log
                    // and the written file.
                    loghelper.AddLog(result.ShortMessage, LogType.Error);
                    loghelper.AddLog(result.DetailedMessage);
                    if(new MessageWithLogDialog("Build not successfull",
                        "A more detailed log is also available, do you want to open it?",
                        loghelper.GetLogEntries(true, LogType.Error, LogType.Warning, LogType.Success), SystemIcons.Error).Dialog.ShowDialog(MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        showDetails = true;
                }

                if(showDetails)
                {
                    // The detailed dialog gets the unfiltered LogEntries, unlike the short dialog
                    // above.
                    var dialog = new ExtendedLogDialog("Build Log", height: 600, width: 1000, owner: Application.Current.MainWindow);
                    dialog.AddLogEntries(loghelper.LogEntries);
                    dialog.ShowDialog(MessageBoxButton.OK);
                }

                // Runs whether or not the details were shown; WriteLogFile picks the per-project
                // folder and prunes old files.
                WriteLogFile(loghelper.GetLogEntriesForLogFile());


                // The previous CurrentBuild moves to LastBuild before the new record replaces it,
                // so the settings keep the last two runs: after runs A, B and C, LastBuild is B
                // and CurrentBuild is C.
                MainSettings.LastBuild = MainSettings.CurrentBuild;
                stopWatch.Stop();
                MainSettings.CurrentBuild = new Build()
                {
                    BuildDate = DateTime.Now,
                    BuildDuration = stopWatch.Elapsed,
                    BuildSuccessfull = result.Successful,
                    Version = version
                };
                SettingsHelper.SaveSettings(MainSettings);
                // Reassigns the same instance after saving; because the setter has no equality
                // check this raises PropertyChanged, so views bound to the build records refresh.
                MainSettings = MainSettings;
            }
            catch(Exception ex)
            {
                // Hiding the loading bar may itself throw; the empty catch keeps that from masking
                // the original error, which the message box below reports with the log gathered so
                // far.
                try
                {
                    ThreadingHelper.HideLoadingbar();
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch
                {
                }
                DXMessageBox.Show($"Error building LogViewer:\n\n{ex.Message}\n\n{loghelper.GetLogEntries()}");
            }
        }

        private RelayCommand _openSettings;
        public RelayCommand OpenSettings => _openSettings
                                            ?? (_openSettings = new RelayCommand(OpenSettings_Execute,
                                                () => true));

        /// <summary>
        /// Edits a deep clone, so Cancel leaves MainSettings untouched. On OK the edited settings
        /// replace MainSettings and are saved, the CanExecute of the four settings-dependent
        /// commands is re-evaluated, and the action lists and their ticks are rebuilt.
        /// </summary>
        private void OpenSettings_Execute()
        {
            var vm = SimpleIoc.Default.GetInstance<SettingsViewModel>();
            // When the clone yields null, a new Settings(true) is edited instead.
            vm.Settings = FastDeepCloner.DeepCloner.Clone(MainSettings, FastDeepCloner.FieldType.PropertyInfo) ?? new Releaser.Model.Settings.Settings(true);
            var window = new Releaser.View.Settings()
            {
                DataContext = vm
            };
            // Only OK applies the changes; any other result discards the clone.
            if(window.ShowDialog(MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Takes the edited settings back through a new ViewModelLocator rather than
                // through vm; the result becomes the live settings object.
                MainSettings = new ViewModelLocator().Settings.Settings;
                SettingsHelper.SaveSettings(MainSettings, true);
                StartProcess.RaiseCanExecuteChanged();
                StartNugetVersionSetter.RaiseCanExecuteChanged();
                CleanupSolutions.RaiseCanExecuteChanged();
                ToogleNugetDebugging.RaiseCanExecuteChanged();
                // FillActions runs before GetSelections: the lists are rebuilt from the new
                // settings, and GetSelections picks its ticked items out of those new lists.
                FillActions();
                GetSelections();
            }
        }

        private RelayCommand _openSystemSettings;
        public RelayCommand OpenSystemSettings => _openSystemSettings
                                            ?? (_openSystemSettings = new RelayCommand(OpenSystemSettings_Execute,
                                                () => true));

        /// <summary>
        /// Shows the system settings window modally; the dialog result is not used here.
        /// </summary>
        private void OpenSystemSettings_Execute()
        {
            var vm = SimpleIoc.Default.GetInstance<SystemSettingsViewModel>();
            var window = new SystemSettingsView()
            {
                DataContext = vm
            };
            window.ShowDialog(MessageBoxButton.OKCancel);
        }

        private RelayCommand _settingsChanged;
        public RelayCommand SettingsChanged => _settingsChanged
                                                ?? (_settingsChanged = new RelayCommand(SettingsChanged_Execute,
                                                    () => true));

        /// <summary>
        /// Ignored while IsInitializing so the restore in Loaded cannot save. CleanupSolutions is
        /// re-evaluated because its CanExecute depends on the solutions' cleanup patterns.
        /// </summary>
        private void SettingsChanged_Execute()
        {
            if(!IsInitializing)
            {
                // Saves first; SetSelections then copies the ticks into the settings and saves
                // again.
                SettingsHelper.SaveSettings(MainSettings);
                CleanupSolutions.RaiseCanExecuteChanged();
                SetSelections();
            }
        }

        private RelayCommand _loaded;
        public RelayCommand Loaded => _loaded
                                                ?? (_loaded = new RelayCommand(Loaded_Execute,
                                                    () => true));

        /// <summary>
        /// IsInitializing is set first so any SetSelections or SettingsChanged call made while the
        /// lists and ticks are restored returns without saving; it is cleared only after
        /// GetSelections has finished.
        /// </summary>
        private void Loaded_Execute()
        {
            IsInitializing = true;
            MainSettings = SettingsHelper.LoadSettings();
            // A failed load requests shutdown, but Shutdown does not leave this method, so the
            // remaining calls run with null settings; FillActions then offers only the two fixed
            // pre-build entries.
            if(MainSettings == null)
            {
                Application.Current.Shutdown();                
            }
            CleanupSolutions.RaiseCanExecuteChanged();
            FillActions();
            GetSelections();
            IsInitializing = false;
        }

        private RelayCommand _unLoaded;
        public RelayCommand UnLoaded => _unLoaded
                                      ?? (_unLoaded = new RelayCommand(UnLoaded_Execute,
                                          () => true));

        /// <summary>
        /// Saves the current ticks once, then sets IsInitializing so later SettingsChanged or
        /// SetSelections calls on this instance do nothing until Loaded runs again.
        /// </summary>
        private void UnLoaded_Execute()
        {
            SetSelections();
            IsInitializing = true;
        }

        private RelayCommand _switchProfile;

        public RelayCommand SwitchProfile => _switchProfile
                                             ?? (_switchProfile = new RelayCommand(SwitchProfile_Execute,
                                                 () => true));

        private void SwitchProfile_Execute()
        {
            // Opens the profile selector without blocking, then broadcasts a CloseMainWindow
            // notification through the messenger for whichever receiver closes the main window.
            new ProfileSelector().Show();
            MessengerInstance.Send(new NotificationMessage(this, "CloseMainWindow"));
        }

        private RelayCommand _openProfileFolder;
        public RelayCommand OpenProfileFolder => _openProfileFolder
                                        ?? (_openProfileFolder = new RelayCommand(OpenProfileFolder_Execute,
                                            () => true));

        private void OpenProfileFolder_Execute()
        {
            // UseShellExecute lets a folder path open in the shell's file browser; without it
            // Process.Start would try to run the folder as a program.
            Process.Start(new ProcessStartInfo(SettingsHelper.ProfilesPath) { UseShellExecute = true });
        }

        private RelayCommand _openLogsFolder;
        public RelayCommand OpenLogsFolder => _openLogsFolder
                                                    ?? (_openLogsFolder = new RelayCommand(OpenLogsFolder_Execute,
                                                        () => true));

        private void OpenLogsFolder_Execute()
        {
            // Same folder WriteLogFile writes to: the log root plus the project name.
            var logsfolder = Path.Combine(SettingsHelper.LogPath, MainSettings.Projectname);
            if(Directory.Exists(logsfolder))
                Process.Start(new ProcessStartInfo(logsfolder) { UseShellExecute = true });
            else
                DXMessageBox.Show("There are no logs yet!", "No Logs", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private RelayCommand _backupSettings;
        public RelayCommand BackupSettings => _backupSettings
                                              ?? (_backupSettings = new RelayCommand(BackupSettings_Execute,
                                                  () => true));

        private void BackupSettings_Execute()
        {
            SettingsHelper.BackupSettings();
        }

        private RelayCommand _toogleNugetDebugging;
        public RelayCommand ToogleNugetDebugging => _toogleNugetDebugging
                                        ?? (_toogleNugetDebugging = new RelayCommand(ToogleNugetDebugging_Execute,
                                            () => true));

        /// <summary>
        /// When no nuget publication has debugging enabled, or the settings are missing, the user
        /// is warned and the flag is forced off, which also sends control into the disable branch
        /// below. Otherwise the current NugetDebugEnabled value decides whether debugging is
        /// switched on or off.
        /// </summary>
        private void ToogleNugetDebugging_Execute()
        {
            if(MainSettings?.NugetPublications?.Any(x => x.EnableNugetDebugging) != true)
            {
                DXMessageBox.Show("There is no profile with enabled nuget debugging", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                NugetDebugEnabled = false;
            }

            if(NugetDebugEnabled)
            {
                NugetDebugHelper.EnableNugetDebugging(MainSettings).ValidateOpResult(false);
            }
            else
            {
                NugetDebugHelper.DisableNugetDebugging(MainSettings).ValidateOpResult(false);
            }
        }

        private RelayCommand _cleanupSolutions;
        /// <summary>
        /// Enabled only when at least one solution has a non-blank cleanup pattern; Loaded,
        /// OpenSettings and SettingsChanged re-evaluate it.
        /// </summary>
        public RelayCommand CleanupSolutions => _cleanupSolutions
                                          ?? (_cleanupSolutions = new RelayCommand(CleanupSolutions_Execute,
                                              () => MainSettings?.Solutions?.Any(x => !string.IsNullOrWhiteSpace(x.CleanupPattern)) == true));

        /// <summary>
        /// After a confirmation, deletes the matching folders of each solution that has a cleanup
        /// pattern, showing a loading bar per solution. On success a dialog lists the deleted
        /// folders; on failure an exception dialog opens.
        /// </summary>
        private void CleanupSolutions_Execute()
        {
            // MessageBoxResult.No is the default result, so the irreversible delete needs an
            // explicit Yes.
            if(DXMessageBox.Show("In a solution cleanup, all folders that match the pattern entered in the solution settings will be deleted. This cannot be undone! \n\nDo you want to continue?",
                "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                var loghelper = new LogHelper();

                try
                {
                    Task.Factory.ExecuteAndWaitNonBlocking(() =>
                    {
                        // Same filter as the CanExecute check, so solutions without a pattern are
                        // never visited.
                        foreach (var solution in MainSettings.Solutions.Where(x => !string.IsNullOrWhiteSpace(x.CleanupPattern)))
                        {
                            // The loading bar text changes per solution and shares the log used
                            // for the final dialog.
                            ThreadingHelper.ShowLoadingbar("Cleaning up solution " + solution.Name, logHelper: loghelper);

                            // The match is checked on the path with the expanded solution path
                            // cut off the front. Example: with solution path C:\src and pattern
                            // "bin", the folder C:\src\App\bin becomes "\App\bin", which contains
                            // "bin", so it is deleted.
                            var solutionPath = solution.SolutionPath.ReplaceWildcards(MainSettings);
                            // The full folder list is read before any delete happens.
                            Directory.GetDirectories(solutionPath, "*.*", SearchOption.AllDirectories)
                                    .Where(x => solution.CleanupPatternList.Any(x.Substring(solutionPath.Length).Contains))
                                    .ForEach(x =>
                                    {
                                        // The list can still name folders that a recursive delete
                                        // of a matching parent has already removed. With pattern
                                        // bin, both \App\bin and \App\bin\Debug match; once
                                        // \App\bin is gone, the second entry fails this check and
                                        // is skipped instead of throwing.
                                        if (Directory.Exists(x))
                                        {
                                            loghelper.AddLog($"Deleting directory: {x}");
                                            // Recursive delete: the folder and everything below it
                                            // are removed.
                                            Directory.Delete(x, true);
                                        }
                                    });
                            loghelper.AddLog($"Successfuly cleaned solution {solution.Name}", LogType.Success);
                        }
                    });
                }
                catch(Exception ex)
                {
                    // Hides the loading bar before the exception dialog opens; the return skips
                    // the success dialog.
                    ThreadingHelper.HideLoadingbar();
                    var erroReport = new ExceptionDialog(ex, EAS.DevExpressGenericDialogs.Model.SaveErrorReportType.SaveAndQuit);
                    // Closing the dialog is the only reaction to its quit event here.
                    erroReport.QuitEvent += (d) => d.Close();
                    erroReport.ShowDialog();
                    return;
                }

                // Reached only when every solution finished without an exception; the dialog lists
                // each deleted folder and the per-solution success lines.
                ThreadingHelper.HideLoadingbar();
                var dialog = new ExtendedLogDialog("Successfully Cleand Solution", owner: Application.Current.MainWindow);
                dialog.AddLogEntries(loghelper.LogEntries);
                dialog.ShowDialog(MessageBoxButton.OK);
            }
        }

        private RelayCommand _startNugetVersionSetter;
        /// <summary>
        /// Enabled only when the nuget version setter is switched on in the version compare
        /// settings.
        /// </summary>
        public RelayCommand StartNugetVersionSetter => _startNugetVersionSetter
                                          ?? (_startNugetVersionSetter = new RelayCommand(StartNugetVersionSetter_Execute,
                                              () => MainSettings?.VersionCompareSettings?.EnableNugetVersionSetter == true));

        /// <summary>
        /// Uses the fixed build-info path from the settings after wildcard replacement when one is
        /// set; otherwise it asks for a JSON file. The chosen path goes to OpenVersionSetterDialog.
        /// </summary>
        private void StartNugetVersionSetter_Execute()
        {
            // A missing settings object, missing compare settings or missing fixed path all give
            // null here and lead to the file dialog.
            var dialogFileName = MainSettings?.VersionCompareSettings?.FixedPathToBuildInfoFile?.ReplaceWildcards(MainSettings);
            if(string.IsNullOrWhiteSpace(dialogFileName))
            {
                //Select file
                var dialog = new DevExpress.Xpf.Dialogs.DXOpenFileDialog
                {
                    DefaultExt = "*.json",
                    Filter = "Json File|*.json",
                    Title = "Select Buildinfo.json file"
                };
                // The file dialog is shown through an ExecuteInMainWindow message so the main
                // window becomes its owner; the messenger calls handlers synchronously and the
                // dialog is modal, so FileName is already set when the next line reads it.
                MessengerInstance.Send(new ExecuteInMainWindow(window => dialog.ShowDialog(window)));
                // A cancelled dialog leaves FileName blank, and nothing else happens.
                if(!string.IsNullOrWhiteSpace(dialog.FileName))
                    OpenVersionSetterDialog(MainSettings, dialog.FileName);
            }
            else
            {
                OpenVersionSetterDialog(MainSettings, dialogFileName);
            }
        }

        /// <summary>
        /// Empty: the state is set up by Loaded, not here.
        /// </summary>
        public MainViewModel()
        {
        }

        /// <summary>
        /// Rebuilds all three action collections from the settings, replacing each collection
        /// rather than editing it. Fixed features add one entry when enabled. Copy, zip and shell
        /// operations add one Uncategorized entry when any operation has a blank group name, plus
        /// one entry per distinct group name. The old collections and their ticks are discarded,
        /// which is why both callers run GetSelections right after this.
        /// </summary>
        private void FillActions()
        {
            // Loading source code and restoring packages are always offered, even without
            // settings.
            var preBuildActionsList = new List<ReleaserAction>
            {
                new()
                {
                    Action = ReleaseBuildAction.LoadSourceCode,
                    Name = "Load Sourcecode",
                    ActionTooltip = "Load sourcecode from TFS"
                },
                new()
                {
                    Action = ReleaseBuildAction.RestoreNuget,
                    Name = "Restore Nuget Packages",
                    ActionTooltip = "Restore all packages from nuget"
                }
            };

            // Offered only when pre-build copy and zip is on and at least one copy operation lacks
            // a group name; all such operations share this one entry.
            if ((MainSettings?.CopyAndZipSettings?.PreBuildEnabled == true) && (MainSettings?.CopyAndZipSettings?.PreBuildCopyOperations?.Any(x => string.IsNullOrWhiteSpace(x.ActionGroupName)) == true))
                preBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.PreBuildCopy,
                    Name = "Uncategorized Copy Operations",
                    ActionTooltip = "Actions, which do not have an assigned category name"
                });

            if ((MainSettings?.CopyAndZipSettings?.PreBuildEnabled == true) && (MainSettings?.CopyAndZipSettings?.PreBuildZipOperations?.Any(x => string.IsNullOrWhiteSpace(x.ActionGroupName)) == true))
                preBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.PreBuildZip,
                    Name = "Uncategorized Zip Operations",
                    ActionTooltip = "Actions, which do not have an assigned category name"
                });

            // Copy operations grouped Docs, Docs and Setup yield two entries, Docs and Setup,
            // through Distinct. Custom entries carry the group name as Name and no tooltip, and
            // GetSelections and SetSelections match them by that name.
            var preBuildCopyOperationGroupNames = MainSettings?.CopyAndZipSettings?.PreBuildCopyOperations?.Where(x => !string.IsNullOrWhiteSpace(x.ActionGroupName)).ToList();
            if ((MainSettings?.CopyAndZipSettings?.PreBuildEnabled == true) && (preBuildCopyOperationGroupNames?.Any() == true))
                preBuildCopyOperationGroupNames.Select(x => x.ActionGroupName).Distinct().ToList().ForEach(x => preBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.CustomPreBuildCopy,
                    Name = x,
                }));

            var preBuildZipOperationGroupNames = MainSettings?.CopyAndZipSettings?.PreBuildZipOperations?.Where(x => !string.IsNullOrWhiteSpace(x.ActionGroupName)).ToList();
            if ((MainSettings?.CopyAndZipSettings?.PreBuildEnabled == true) && (preBuildZipOperationGroupNames?.Any() == true))
                preBuildZipOperationGroupNames.Select(x => x.ActionGroupName).Distinct().ToList().ForEach(x => preBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.CustomPreBuildZip,
                    Name = x,
                }));

            // Shell executions use GroupName instead of ActionGroupName but follow the same
            // uncategorized and per-group rules as copy and zip.
            if((MainSettings?.ShellExecutionSettings?.PreBuildEnabled == true) && (MainSettings?.ShellExecutionSettings?.PreBuildExecutions?.Any(x => string.IsNullOrWhiteSpace(x.GroupName)) == true))
                preBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.PreBuildShellExecute,
                    Name = "Uncategorized Shell Executions",
                    ActionTooltip = "Actions, which do not have an assigned category name"
                });

            var preBuildShellExecuteOperationGroupNames = MainSettings?.ShellExecutionSettings?.PreBuildExecutions?.Where(x => !string.IsNullOrWhiteSpace(x.GroupName)).ToList();
            if ((MainSettings?.ShellExecutionSettings?.PreBuildEnabled == true) && (preBuildShellExecuteOperationGroupNames?.Any() == true))
                preBuildShellExecuteOperationGroupNames.Select(x => x.GroupName).Distinct().ToList().ForEach(x => preBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.CustomPreBuildShellExecute,
                    Name = x,
                }));

            PreBuildActions = new ObservableCollection<ReleaserAction>(preBuildActionsList);

            var buildActionsList = new List<ReleaserAction>();
            // One compile entry per active solution; ExecutingActionID carries the solution Id,
            // which SetSelections stores in ProjectsToCompile and GetSelections matches against.
            _mainSettings?.Solutions?.Where(x => x.Active)?.ForEach(x => 
            {
                buildActionsList.Add(
                    new()
                    {
                        Action = ReleaseBuildAction.CompileProject,
                        Name = "Compile " + x.Name,
                        ActionTooltip = $"Compile project {x.Name}",
                        ExecutingActionID = x.Id
                    }
                );
            });
            // The version check and the DLL version check are offered only when their compare
            // switches are on.
            if(MainSettings?.VersionCompareSettings?.VersionIncrementCheckEnabled == true)
                buildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.CheckVersion,
                    Name = "Check Version",
                    ActionTooltip = "Check if the version of the compiled project is incremented"
                });

            if(MainSettings?.VersionCompareSettings?.AllFileVersionCompareEnabled == true)
                buildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.CheckDllVersions,
                    Name = "Check DLL Versions",
                    ActionTooltip = "Check the versions of all dll/exe files against the last release and show overview"
                });

            // Offered when signing is on and any static file or folder is set to sign at build
            // time; the post-build signing entry checks SigningTime.PostBuild the same way.
            if ((MainSettings?.SigningSettings?.SingingEnabled == true) && ((MainSettings?.SigningSettings?.StaticSignFiles?.Any(x => x.SigningTime == SigningTime.Build) == true) || (MainSettings?.SigningSettings?.FoldesToSign?.Any(x => x.SigningTime == SigningTime.Build) == true)))
                buildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.BuildSignFiles,
                    Name = "Sign Files",
                    ActionTooltip = "Sign files configured in settings"
                });

            this.BuildActions = new ObservableCollection<ReleaserAction>(buildActionsList);

            // Post-build entries are appended in this fixed order; grouped copy, zip and shell
            // entries follow the same uncategorized and per-group rules as the pre-build list.
            var postBuildActionsList = new List<ReleaserAction>();
            if (MainSettings?.ProtocolSettings?.ProtocolGenerationEnabled == true)
                postBuildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.ProtocolGeneration,
                    Name = "Generate protocol",
                    ActionTooltip = "Generates protocol file with information abaut the creation"
                });

            if (MainSettings?.SourceCodeBackupSettings?.SourceCodeBackupEnabled == true)
                postBuildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.ArchiveSourceCode,
                    Name = "Archive Source Code",
                    ActionTooltip = "Backs up the source code"
                });


            if (MainSettings?.EspLanguageTabeSettings?.LanguageTableEnabled == true)
                postBuildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.CreateEspLanguageTable,
                    Name = "Create LanguageTable",
                    ActionTooltip = "Creates the LanguageTable"
                });

            if (MainSettings?.NuspecGenerationSettings?.NuspecGenerationEnabled == true)
                postBuildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.GenerateNuspec,
                    Name = "Generate Nuspec File",
                    ActionTooltip = "(Nuget special) Generates the Nuspec metadata file"
                });
            // With null settings the ?. chain yields null, and ?? false keeps the entry out.
            if (MainSettings?.NugetPublicationEnabled ?? false)
                postBuildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.PublishNugetPackages,
                    Name = "Publish Nuget",
                    ActionTooltip = "(Nuget special) Publishes the Dll directly into Nuget"
                });

            if ((MainSettings?.SigningSettings?.SingingEnabled == true) && ((MainSettings?.SigningSettings?.StaticSignFiles?.Any(x => x.SigningTime == SigningTime.PostBuild) == true) || (MainSettings?.SigningSettings?.FoldesToSign?.Any(x => x.SigningTime == SigningTime.PostBuild) == true)))
                postBuildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.PostBuildSignFiles,
                    Name = "Sign Files",
                    ActionTooltip = "Sign files configured in settings"
                });

            if ((MainSettings?.CopyAndZipSettings?.PostBuildEnabled == true) && (MainSettings?.CopyAndZipSettings?.PostBuildCopyOperations?.Any(x => string.IsNullOrWhiteSpace(x.ActionGroupName)) == true))
                postBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.PostBuildCopy,
                    Name = "Uncategorized Copy Operations",
                    ActionTooltip = "Actions, which do not have an assigned category name"
                });

            if ((MainSettings?.CopyAndZipSettings?.PostBuildEnabled == true) && (MainSettings?.CopyAndZipSettings?.PostBuildZipOperations?.Any(x => string.IsNullOrWhiteSpace(x.ActionGroupName)) == true))
                postBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.PostBuildZip,
                    Name = "Uncategorized Zip Operations",
                    ActionTooltip = "Actions, which do not have an assigned category name"
                });

            var postBuildCopyOperationGroupNames = MainSettings?.CopyAndZipSettings?.PostBuildCopyOperations?.Where(x => !string.IsNullOrWhiteSpace(x.ActionGroupName)).ToList();
            if((MainSettings?.CopyAndZipSettings?.PostBuildEnabled == true) && (postBuildCopyOperationGroupNames?.Any() == true))
                postBuildCopyOperationGroupNames.Select(x => x.ActionGroupName).Distinct().ToList().ForEach(x => postBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.CustomPostBuildCopy,
                    Name = x,
                }));

            var postBuildZipOperationGroupNames = MainSettings?.CopyAndZipSettings?.PostBuildZipOperations?.Where(x => !string.IsNullOrWhiteSpace(x.ActionGroupName)).ToList();
            if((MainSettings?.CopyAndZipSettings?.PostBuildEnabled == true) && (postBuildZipOperationGroupNames?.Any() == true))
                postBuildZipOperationGroupNames.Select(x => x.ActionGroupName).Distinct().ToList().ForEach(x => postBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.CustomPostBuildZip,
                    Name = x,
                }));

            if((MainSettings?.ShellExecutionSettings?.PostBuildEnabled == true) && (MainSettings?.ShellExecutionSettings?.PostBuildExecutions?.Any(x => string.IsNullOrWhiteSpace(x.GroupName)) == true))
                postBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.PostBuildShellExecute,
                    Name = "Uncategorized Shell Executions",
                    ActionTooltip = "Actions, which do not have an assigned category name"
                });

            var postBuildShellExecutionOperationGroupNames = MainSettings?.ShellExecutionSettings?.PostBuildExecutions?.Where(x => !string.IsNullOrWhiteSpace(x.GroupName)).ToList();
            if((MainSettings?.ShellExecutionSettings?.PostBuildEnabled == true) && (postBuildShellExecutionOperationGroupNames?.Any() == true))
                postBuildShellExecutionOperationGroupNames.Select(x => x.GroupName).Distinct().ToList().ForEach(x => postBuildActionsList.Add(new ReleaserAction()
                {
                    Action = ReleaseBuildAction.CustomPostBuildShellExecute,
                    Name = x,
                }));

            if(MainSettings?.SquirrelPublicationEnabled ?? false)
                postBuildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.PublishSquirrelRelease,
                    Name = "Publish Squirrel Release",
                    ActionTooltip = "(Squirrel Special) Publishes the release as a squirrel oneclick setup"
                });
            if(MainSettings?.EmailNotificationSettings?.EmailNotificationEnabled == true)
                postBuildActionsList.Add(new()
                {
                    Action = ReleaseBuildAction.EmailNotification,
                    Name = "Notify with email",
                    ActionTooltip = $"Sends an email with the build result"
                });

            this.PostBuildActions = new ObservableCollection<ReleaserAction>(postBuildActionsList);
        }

        /// <summary>
        /// The inverse of SetSelections: for each flag or group list in the settings, it picks the
        /// matching item out of the current collections and assigns the result as the new
        /// selection. A stage whose collection is null keeps its old selection. A feature that is
        /// not offered has no item, so its stored flag cannot tick anything.
        /// </summary>
        private void GetSelections()
        {
            if(PreBuildActions != null)
            {
                var selectedPreBuildOptions = new List<ReleaserAction>();
                // The two fixed entries depend only on their stored flags.
                if(MainSettings?.LoadSourceCode == true)
                {
                    if(PreBuildActions.Any(x => x.Action == ReleaseBuildAction.LoadSourceCode))
                        selectedPreBuildOptions.Add(PreBuildActions.First(x => x.Action == ReleaseBuildAction.LoadSourceCode));
                }
                if(MainSettings?.RestoreNugetFiles == true)
                {
                    if(PreBuildActions.Any(x => x.Action == ReleaseBuildAction.RestoreNuget))
                        selectedPreBuildOptions.Add(PreBuildActions.First(x => x.Action == ReleaseBuildAction.RestoreNuget));
                }
                // Uncategorized copy and zip ticks are restored only while pre-build copy and zip
                // is switched on.
                if(MainSettings?.CopyAndZipSettings?.PreBuildEnabled == true)
                {
                    if(MainSettings?.UncategorizedPrebuildCopy == true)
                    {
                        if(PreBuildActions.Any(x => x.Action == ReleaseBuildAction.PreBuildCopy))
                            selectedPreBuildOptions.Add(PreBuildActions.First(x => x.Action == ReleaseBuildAction.PreBuildCopy));
                    }
                }
                if(MainSettings?.CopyAndZipSettings?.PreBuildEnabled == true)
                {
                    if(MainSettings?.UncategorizedPrebuildZip == true)
                    {
                        if(PreBuildActions.Any(x => x.Action == ReleaseBuildAction.PreBuildZip))
                            selectedPreBuildOptions.Add(PreBuildActions.First(x => x.Action == ReleaseBuildAction.PreBuildZip));
                    }
                }
                if(MainSettings?.CopyAndZipSettings?.PreBuildEnabled == true)
                {
                    if(MainSettings?.EnabledPreBuildCopyGroups?.Any() == true)
                    {
                        // Custom groups are matched by Name against the stored group names, so a
                        // group renamed in the settings no longer matches and comes back unticked.
                        selectedPreBuildOptions.AddRange(PreBuildActions.Where(x => x.Action == ReleaseBuildAction.CustomPreBuildCopy && MainSettings.EnabledPreBuildCopyGroups.Contains(x.Name)));
                    }
                }
                if(MainSettings?.CopyAndZipSettings?.PreBuildEnabled == true)
                {
                    if(MainSettings?.EnabledPreBuildZipGroups?.Any() == true)
                    {
                        selectedPreBuildOptions.AddRange(PreBuildActions.Where(x => x.Action == ReleaseBuildAction.CustomPreBuildZip && MainSettings.EnabledPreBuildZipGroups.Contains(x.Name)));
                    }
                }
                if(MainSettings?.ShellExecutionSettings?.PreBuildEnabled == true)
                {
                    if(MainSettings?.UncategorizedPrebuildShellExecute == true)
                    {
                        if(PreBuildActions.Any(x => x.Action == ReleaseBuildAction.PreBuildShellExecute))
                            selectedPreBuildOptions.Add(PreBuildActions.First(x => x.Action == ReleaseBuildAction.PreBuildShellExecute));
                    }
                }
                if(MainSettings?.ShellExecutionSettings?.PreBuildEnabled == true)
                {
                    if(MainSettings?.EnabledPreBuildShellExecuteGroups?.Any() == true)
                    {
                        selectedPreBuildOptions.AddRange(PreBuildActions.Where(x => x.Action == ReleaseBuildAction.CustomPreBuildShellExecute && MainSettings.EnabledPreBuildShellExecuteGroups.Contains(x.Name)));
                    }
                }

                SelectedPreBuildActions = selectedPreBuildOptions;
            }
            if(BuildActions != null)
            {
                var selectedBuildOptions = new List<ReleaserAction>();

                // If MainSettings is null the whole ?. chain yields null, and no compile entry is
                // ticked.
                var activeSolutions = MainSettings?.Solutions.Where(x => x.Active).ToList();
                if(activeSolutions?.Any() == true)
                {                    
                    activeSolutions.ForEach(x => 
                    {
                        // A compile entry is ticked only when its solution is active, BuildActions
                        // holds an entry with that solution's Id, and ProjectsToCompile contains
                        // the Id.
                        var container = BuildActions?.FirstOrDefault(y => (y.Action == ReleaseBuildAction.CompileProject) && (y.ExecutingActionID == x.Id) && (MainSettings?.ProjectsToCompile?.Any(z => z == y.ExecutingActionID) == true));
                        if(container != null)
                            selectedBuildOptions.Add(container);
                    });
                }
                if(MainSettings?.CheckVerionNumber == true)
                {
                    if(BuildActions.Any(x => x.Action == ReleaseBuildAction.CheckVersion))
                        selectedBuildOptions.Add(BuildActions.First(x => x.Action == ReleaseBuildAction.CheckVersion));
                }
                if(MainSettings?.CheckDllVersions == true)
                {
                    if(BuildActions.Any(x => x.Action == ReleaseBuildAction.CheckDllVersions))
                        selectedBuildOptions.Add(BuildActions.First(x => x.Action == ReleaseBuildAction.CheckDllVersions));
                }
                if(MainSettings?.SigningSettings?.BuildSignFiles == true)
                {
                    if(BuildActions.Any(x => x.Action == ReleaseBuildAction.BuildSignFiles))
                        selectedBuildOptions.Add(BuildActions.First(x => x.Action == ReleaseBuildAction.BuildSignFiles));
                }

                SelectedBuildActions = selectedBuildOptions;
            }
            if(PostBuildActions != null)
            {
                var selectedPostBuildOptions = new List<ReleaserAction>();
                // Most post-build ticks need both the feature's enabled switch and its stored
                // flag; the item must also be present in PostBuildActions.
                if(MainSettings?.ProtocolSettings?.ProtocolGenerationEnabled == true && MainSettings.GenerateProtocol)
                {
                    if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.ProtocolGeneration))
                        selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.ProtocolGeneration));
                }
                if(MainSettings?.SourceCodeBackupSettings?.SourceCodeBackupEnabled == true && MainSettings.SourceCodeBackupSettings.ArchivateSourcecode)
                {
                    if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.ArchiveSourceCode))
                        selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.ArchiveSourceCode));
                }
                if(MainSettings?.EspLanguageTabeSettings?.CreateLanguageTable == true && MainSettings.EspLanguageTabeSettings.LanguageTableEnabled)
                {
                    if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.CreateEspLanguageTable))
                        selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.CreateEspLanguageTable));
                }
                if(MainSettings?.NuspecGenerationSettings?.GenerateNuspec == true && MainSettings.NuspecGenerationSettings.NuspecGenerationEnabled)
                {
                    if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.GenerateNuspec))
                        selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.GenerateNuspec));
                }
                if(MainSettings?.PublishNugetPackages == true && MainSettings.NugetPublicationEnabled)
                {
                    if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.PublishNugetPackages))
                        selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.PublishNugetPackages));
                }
                if(MainSettings?.PublishSquirrel == true && MainSettings.SquirrelPublicationEnabled)
                {
                    if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.PublishSquirrelRelease))
                        selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.PublishSquirrelRelease));
                }
                if(MainSettings?.SigningSettings?.PostBuildSignFiles == true)
                {
                    if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.PostBuildSignFiles))
                        selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.PostBuildSignFiles));
                }
                if(MainSettings?.CopyAndZipSettings?.PostBuildEnabled == true)
                {
                    if(MainSettings?.UncategorizedPostbuildCopy == true)
                    {
                        if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.PostBuildCopy))
                            selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.PostBuildCopy));
                    }
                }
                if(MainSettings?.CopyAndZipSettings?.PostBuildEnabled == true)
                {
                    if(MainSettings?.UncategorizedPostbuildZip == true)
                    {
                        if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.PostBuildZip))
                            selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.PostBuildZip));
                    }
                }
                if(MainSettings?.CopyAndZipSettings?.PostBuildEnabled == true)
                {
                    if(MainSettings?.EnabledPostBuildCopyGroups?.Any() == true)
                    {
                        selectedPostBuildOptions.AddRange(PostBuildActions.Where(x => x.Action == ReleaseBuildAction.CustomPostBuildCopy && MainSettings.EnabledPostBuildCopyGroups.Contains(x.Name)));
                    }
                }
                if(MainSettings?.CopyAndZipSettings?.PostBuildEnabled == true)
                {
                    if(MainSettings?.EnabledPostBuildZipGroups?.Any() == true)
                    {
                        selectedPostBuildOptions.AddRange(PostBuildActions.Where(x => x.Action == ReleaseBuildAction.CustomPostBuildZip && MainSettings.EnabledPostBuildZipGroups.Contains(x.Name)));
                    }
                }
                if(MainSettings?.ShellExecutionSettings?.PostBuildEnabled == true)
                {
                    if(MainSettings?.UncategorizedPostbuildShellExecute == true)
                    {
                        if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.PostBuildShellExecute))
                            selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.PostBuildShellExecute));
                    }
                }
                if(MainSettings?.ShellExecutionSettings?.PostBuildEnabled == true)
                {
                    if(MainSettings?.EnabledPostBuildShellExecuteGroups?.Any() == true)
                    {
                        selectedPostBuildOptions.AddRange(PostBuildActions.Where(x => x.Action == ReleaseBuildAction.CustomPostBuildShellExecute && MainSettings.EnabledPostBuildShellExecuteGroups.Contains(x.Name)));
                    }
                }
                // The email tick needs notification enabled and NotifyEmail set, the same flag
                // StartProcess reads before sending mail.
                if(MainSettings?.EmailNotificationSettings?.EmailNotificationEnabled == true && MainSettings.EmailNotificationSettings.NotifyEmail)
                {
                    if(PostBuildActions.Any(x => x.Action == ReleaseBuildAction.EmailNotification))
                        selectedPostBuildOptions.Add(PostBuildActions.First(x => x.Action == ReleaseBuildAction.EmailNotification));
                }
                SelectedPostBuildActions = selectedPostBuildOptions;
            }
        }

        /// <summary>
        /// Writes the current ticks back into the settings and saves. Each flag becomes true
        /// exactly when a selected item has the matching Action, so a feature that is not offered
        /// ends up false; for example, with protocol generation disabled, GenerateProtocol is saved
        /// as false. Group lists are rebuilt from the selected names and ProjectsToCompile from the
        /// selected compile entries' Ids. With a null selection list the flags become false and the
        /// lists null.
        /// </summary>
        private void SetSelections()
        {
            // Skipped without settings and while IsInitializing, so the restore in Loaded and
            // anything after UnLoaded cannot overwrite saved values.
            if(MainSettings == null || IsInitializing)
                return;

            // Created on demand because the two sign-files flags below are written into it.
            if(MainSettings.SigningSettings == null)
                MainSettings.SigningSettings = new SigningSettings();

            MainSettings.LoadSourceCode = SelectedPreBuildActions?.Any(x => x.Action == ReleaseBuildAction.LoadSourceCode) == true;
            MainSettings.RestoreNugetFiles = SelectedPreBuildActions?.Any(x => x.Action == ReleaseBuildAction.RestoreNuget) == true;

            MainSettings.UncategorizedPrebuildCopy = SelectedPreBuildActions?.Any(x => x.Action == ReleaseBuildAction.PreBuildCopy) == true;
            MainSettings.UncategorizedPrebuildZip = SelectedPreBuildActions?.Any(x => x.Action == ReleaseBuildAction.PreBuildZip) == true;
            MainSettings.UncategorizedPrebuildShellExecute = SelectedPreBuildActions?.Any(x => x.Action == ReleaseBuildAction.PreBuildShellExecute) == true;

            // Each list holds the Name of every ticked custom entry of its kind, in selection
            // order.
            MainSettings.EnabledPreBuildCopyGroups = SelectedPreBuildActions?.Where(x => x.Action == ReleaseBuildAction.CustomPreBuildCopy).Select(x => x.Name).ToList();
            MainSettings.EnabledPreBuildZipGroups = SelectedPreBuildActions?.Where(x => x.Action == ReleaseBuildAction.CustomPreBuildZip).Select(x => x.Name).ToList();
            MainSettings.EnabledPreBuildShellExecuteGroups = SelectedPreBuildActions?.Where(x => x.Action == ReleaseBuildAction.CustomPreBuildShellExecute).Select(x => x.Name).ToList();

            MainSettings.CheckVerionNumber = SelectedBuildActions?.Any(x => x.Action == ReleaseBuildAction.CheckVersion) == true;
            MainSettings.CheckDllVersions = SelectedBuildActions?.Any(x => x.Action == ReleaseBuildAction.CheckDllVersions) == true;
            // Stores solution Ids, the value FillActions put into ExecutingActionID.
            MainSettings.ProjectsToCompile = SelectedBuildActions?.Where(x => x.Action == ReleaseBuildAction.CompileProject).Select(x => x.ExecutingActionID).ToList();
            MainSettings.SigningSettings.BuildSignFiles = SelectedBuildActions?.Any(x => x.Action == ReleaseBuildAction.BuildSignFiles) == true;

            MainSettings.GenerateProtocol = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.ProtocolGeneration) == true;
            MainSettings.SourceCodeBackupSettings.ArchivateSourcecode = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.ArchiveSourceCode) == true;
            MainSettings.EspLanguageTabeSettings.CreateLanguageTable = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.CreateEspLanguageTable) == true;
            MainSettings.NuspecGenerationSettings.GenerateNuspec = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.GenerateNuspec) == true;
            MainSettings.PublishNugetPackages = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.PublishNugetPackages) == true;
            MainSettings.PublishSquirrel = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.PublishSquirrelRelease) == true;
            MainSettings.SigningSettings.PostBuildSignFiles = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.PostBuildSignFiles) == true;
            MainSettings.UncategorizedPostbuildCopy = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.PostBuildCopy) == true;
            MainSettings.UncategorizedPostbuildZip = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.PostBuildZip) == true;
            MainSettings.UncategorizedPostbuildShellExecute = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.PostBuildShellExecute) == true;
            MainSettings.EnabledPostBuildCopyGroups = SelectedPostBuildActions?.Where(x => x.Action == ReleaseBuildAction.CustomPostBuildCopy).Select(x => x.Name).ToList();
            MainSettings.EnabledPostBuildZipGroups = SelectedPostBuildActions?.Where(x => x.Action == ReleaseBuildAction.CustomPostBuildZip).Select(x => x.Name).ToList();
            MainSettings.EnabledPostBuildShellExecuteGroups = SelectedPostBuildActions?.Where(x => x.Action == ReleaseBuildAction.CustomPostBuildShellExecute).Select(x => x.Name).ToList();
            MainSettings.EmailNotificationSettings.NotifyEmail = SelectedPostBuildActions?.Any(x => x.Action == ReleaseBuildAction.EmailNotification) == true;

            SettingsHelper.SaveSettings(MainSettings);
        }        

        /// <summary>
        /// Writes one timestamped file per run into the project's folder under the log root,
        /// creating the folder when needed, then prunes that folder.
        /// </summary>
        private void WriteLogFile(string log)
        {
            // The timestamp down to seconds keeps each run's file name distinct.
            var filename = $"ReleaserLog-{MainSettings.Projectname}-{DateTime.Now:yyyyMMdd-HHmmss}.log";
            var path = Path.Combine(SettingsHelper.LogPath, MainSettings.Projectname);
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            File.WriteAllText(Path.Combine(path, filename), log);

            // CleanupLogsAfter is a nullable count; null or zero turns pruning off. With a limit
            // of 5 and 7 files, the files are sorted newest first by creation time, the first 5
            // are kept and the 2 oldest deleted, so the file just written stays. Every file in the
            // folder counts, not only log files.
            if(SettingsHelper.SystemSettings.CleanupLogsAfter > 0)
            {
                var logfiles = Directory.GetFiles(path);
                logfiles?.Select(x => new { FileName = x, CreationDate = File.GetCreationTime(x) }).OrderByDescending(x => x.CreationDate).
                    Skip(SettingsHelper.SystemSettings.CleanupLogsAfter.Value).Select(x => x.FileName).ForEach(File.Delete);
            }
        }        

        /// <summary>
        /// Sends the work to the main window through the messenger so the dialog gets that window
        /// as Owner. The view model is taken from the SimpleIoc container and receives the settings
        /// and the file path before the dialog is shown modally.
        /// </summary>
        private void OpenVersionSetterDialog(Releaser.Model.Settings.Settings settings, string dialogFileName)
        {
            Messenger.Default.Send(new ExecuteInMainWindow(window =>
            {
                var vm = SimpleIoc.Default.GetInstance<ViewModel.Dialogs.NugetChangesDialogViewModel>();
                vm.Settings = settings;
                vm.DialogFileName = dialogFileName;
                var dialog = new View.Dialogs.NugetChangesDialog()
                {
                    DataContext = vm,
                    Owner = window
                };
                dialog.ShowDialog();
            }));
        }
    }
}
