/*
 * Holds the main window's view-model state and commands. Three observable action lists (pre-build,
 * build, post-build) each pair with a selection stored as plain objects and a typed view over that
 * selection. StartProcess copies the current selections into one StartProcessEvent and broadcasts
 * it through the default messenger, leaving the run itself to whoever receives it. Other commands
 * open the settings windows while the main window is disabled, open the profile and log folders in
 * the shell, back up the settings file and clean whitelisted solution directories.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Releaser.Cleanmaster;
using Releaser.Model;
using Releaser.Model.Events;
using Releaser.Model.Profiles;
using Releaser.Model.Settings;
using Releaser.View;
using NuGet.Versioning;
using Releaser.Model.PathVariables;
using FileManagement;
using System.Diagnostics;
using CommandLine;
using SerializeHelper;

namespace Releaser.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as true and is not cleared anywhere in this file.
        /// </summary>
        public bool IsInitializing { get; set; } = true;

        public Releaser.Model.Settings.Settings MainSettings { get; set; }

        public bool NugetDebugEnabled { get; set; }
        public ObservableCollection<ReleaserAction> PreBuildActions { get; set; }
        /// <summary>
        /// Returns the backing list itself, not a copy, so changes made to the returned list change
        /// the selection that StartProcess reads.
        /// </summary>
        public List<object> SelectedPreBuildActionObjects {
            get => m_selectedPreBuildActionObjects;
            set => m_selectedPreBuildActionObjects = value;
        }

        /// <summary>
        /// The getter casts each stored object to ReleaserAction into a new list, so any item of
        /// another type throws InvalidCastException and edits to the result leave the selection
        /// unchanged. The setter replaces the stored list with a new object list and throws if
        /// given null.
        /// </summary>
        public List<ReleaserAction> SelectedPreBuildActions {
            get => (from type in m_selectedPreBuildActionObjects select (ReleaserAction) type).ToList();
            set => SelectedPreBuildActionObjects =
                (from ReleaserAction releaserAction in value select (object) releaserAction).ToList();
        }

        public ObservableCollection<ReleaserAction> BuildActions { get; set; }
        public List<object> SelectedBuildActionObjects {
            get => m_selectedBuildActionObjects;
            set => m_selectedBuildActionObjects = value;
        }

        public List<ReleaserAction> SelectedBuildActions {
            get => (from type in m_selectedBuildActionObjects select (ReleaserAction) type).ToList();
            set => SelectedBuildActionObjects =
                (from ReleaserAction releaserAction in value select (object) releaserAction).ToList();
        }

        public ObservableCollection<ReleaserAction> PostBuildActions { get; set; }
        public List<object> SelectedPostBuildActionObjects {
            get => m_selectedPostBuildActionObjects;
            set => m_selectedPostBuildActionObjects = value;
        }

        public List<ReleaserAction> SelectedPostBuildActions {
            get => (from type in m_selectedPostBuildActionObjects select (ReleaserAction) type).ToList();
            set => SelectedPostBuildActionObjects =
                (from ReleaserAction releaserAction in value select (object) releaserAction).ToList();
        }

        /// <summary>
        /// A new command is built on every read of this property. Unlike the typed properties, it
        /// filters with a type test, so nulls and items of other types are skipped instead of
        /// throwing. Each list keeps the selection's order.
        /// </summary>
        public RelayCommand StartProcess => new RelayCommand(() =>
        {
            var preBuildActionsList = new List<ReleaserAction>();

            foreach (var selectedPreBuildAction in m_selectedPreBuildActionObjects)
                if (selectedPreBuildAction is ReleaserAction action)
                    preBuildActionsList.Add(action);

            var buildActionsList = new List<ReleaserAction>();

            foreach (var selectedBuildAction in m_selectedBuildActionObjects)
                if (selectedBuildAction is ReleaserAction action)
                    buildActionsList.Add(action);

            var postBuildActionsList = new List<ReleaserAction>();

            foreach (var selectedPostBuildAction in m_selectedPostBuildActionObjects)
                if (selectedPostBuildAction is ReleaserAction action)
                    postBuildActionsList.Add(action);

            Messenger.Default.Send(new StartProcessEvent
            {
                SelectedPreBuildActions = preBuildActionsList,
                SelectedBuildActions = buildActionsList,
                SelectedPostBuildActions = postBuildActionsList
            });
        });

        /// <summary>
        /// The main window stays disabled until the settings window closes, which gives modal-like
        /// behaviour even though Show returns at once. Without a MainWindow, the settings window
        /// opens unowned and nothing is disabled.
        /// </summary>
        public RelayCommand OpenSettings => new RelayCommand(() =>
        {
            var settingsWindow = new View.Settings();

            if (MainWindow != null)
            {
                settingsWindow.Owner = MainWindow;
                settingsWindow.Closed += (sender, e) => { MainWindow.IsEnabled = true; };

                MainWindow.IsEnabled = false;
            }

            settingsWindow.Show();
        });

        /// <summary>
        /// Follows the same owner-and-disable pattern as OpenSettings, applied to the system
        /// settings view.
        /// </summary>
        public RelayCommand OpenSystemSettings => new RelayCommand(() =>
        {
            var settingsWindow = new SystemSettingsView();

            if (MainWindow != null)
            {
                settingsWindow.Owner = MainWindow;
                settingsWindow.Closed += (sender, e) => { MainWindow.IsEnabled = true; };

                MainWindow.IsEnabled = false;
            }

            settingsWindow.Show();
        });

        public RelayCommand SettingsChanged { get; }

        public RelayCommand Loaded { get; }

        public RelayCommand UnLoaded { get; }

        public RelayCommand SwitchProfile { get; }

        /// <summary>
        /// Created once when the view model is built, unlike the expression-bodied commands.
        /// UseShellExecute lets the shell open the folder path with its default handler.
        /// </summary>
        public RelayCommand OpenProfileFolder { get; } = new RelayCommand(() =>
        {
            Process.Start(new ProcessStartInfo()
            {
                FileName = ProfileSettingsFile.BasePath,
                UseShellExecute = true
            });
        });

        public RelayCommand OpenLogsFolder { get; } = new RelayCommand(() =>
        {
            Process.Start(new ProcessStartInfo()
            {
                FileName = EventLoggingHelper.LoggingFolder,
                UseShellExecute = true
            });
        });

        /// <summary>
        /// On success, feedback holds a value that ConvertToDateTime turns into the backup's
        /// timestamp, which the message shows as a short date and time. On failure, only a generic
        /// error is shown and feedback is ignored.
        /// </summary>
        public RelayCommand BackupSettings { get; } = new RelayCommand(() =>
        {
            if (SettingsSerializer.CreateLocalSettingsBackup(ReleaserSettingsFile.Filename, out var feedback))
            {
                var versionTime = Utilities.UtilityHelper.ConvertToDateTime(feedback);

                MessageBox.Show(
                    $"Das Backup vom {versionTime.ToShortDateString()}  {versionTime.ToShortTimeString()} wurde erfolgreich erstellt.",
                    "ReleaserSettings.xml Backup");
            }
            else
            {
                MessageBox.Show(
                    "Beim Erstellen des Backups ist ein Fehler aufgetreten.",
                    "ReleaserSettings.xml Backup");
            }
        });

        public RelayCommand ToogleNugetDebugging { get; }

        /// <summary>
        /// Cleans each whitelisted directory in turn on the calling thread, so an exception in one
        /// directory stops the rest. MainSettings must be set before this runs.
        /// </summary>
        public RelayCommand CleanupSolutions => new RelayCommand(() =>
        {
            foreach (var directory in MainSettings.MainOptions.CleanupSolutionWhitelist)
            {
                SolutionCleaner.CleanSolutions(directory);
            }
        });

        public RelayCommand StartNugetVersionSetter { get; }
    }
}
