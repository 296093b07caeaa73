/*
 * Exposes the version-compare options of the shared settings as flat bindable properties. Each
 * getter reads through Settings and VersionCompareSettings, mostly with null-conditional access,
 * so a missing object shows as false or null. Each setter writes into VersionCompareSettings and
 * raises its own change notification. Three of the path setters expand variables before storing.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using Releaser.Helper;
using Releaser.Model.Settings;

namespace Releaser.ViewModel
{
    public class SettingsVersionCompareViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets or sets the Settings property.
        /// </summary>
        public Settings Settings
        {
            // A new ViewModelLocator is constructed on every get and set, and this property raises
            // no change notification of its own.
            get => new ViewModelLocator().Settings.Settings;
            set
            {
                new ViewModelLocator().Settings.Settings = value;
            }
        }

        public bool VersionIncrementCheckEnabled
        {
            // Comparing with true turns a null anywhere in the chain into false.
            get => Settings?.VersionCompareSettings?.VersionIncrementCheckEnabled == true;
            set
            {
                Settings.VersionCompareSettings.VersionIncrementCheckEnabled = value;
                RaisePropertyChanged(() => VersionIncrementCheckEnabled);
            }
        }

        public string CurrentFileCheckIncrementPath
        {
            // Returns null when either settings object is missing.
            get => Settings?.VersionCompareSettings?.CurrentFileCheckIncrementPath;
            set
            {
                // The expanded value is stored, and the getter returns it, so after the
                // notification the bound text shows the replaced path rather than what was typed.
                Settings.VersionCompareSettings.CurrentFileCheckIncrementPath = ReplacementHelper.ReplaceVariables(value);
                RaisePropertyChanged(() => CurrentFileCheckIncrementPath);
            }
        }

        public string PreviousFileToCheckIncrementPath
        {
            get => Settings?.VersionCompareSettings?.PreviousFileToCheckIncrementPath;
            set
            {
                // Same expansion as the current file path.
                Settings.VersionCompareSettings.PreviousFileToCheckIncrementPath = ReplacementHelper.ReplaceVariables(value);
                RaisePropertyChanged(() => PreviousFileToCheckIncrementPath);
            }
        }

        public string PrevVersionBuildinfoFilePath
        {
            get => Settings?.VersionCompareSettings?.PrevVersionBuildinfoFilePath;
            set
            {
                // Same expansion as the other two check paths.
                Settings.VersionCompareSettings.PrevVersionBuildinfoFilePath = ReplacementHelper.ReplaceVariables(value);
                RaisePropertyChanged(() => PrevVersionBuildinfoFilePath);
            }
        }

        public bool AllFileVersionCompareEnabled
        {
            // A null chain reads as false, as for the increment check flag.
            get => Settings?.VersionCompareSettings?.AllFileVersionCompareEnabled == true;
            set
            {
                Settings.VersionCompareSettings.AllFileVersionCompareEnabled = value;
                RaisePropertyChanged(() => AllFileVersionCompareEnabled);
            }
        }

        public string AllFileVersionCompareDestinationPath
        {
            get => Settings?.VersionCompareSettings?.AllFileVersionCompareDestinationPath;
            set
            {
                // Stored as typed, without the variable replacement used by the three paths above.
                Settings.VersionCompareSettings.AllFileVersionCompareDestinationPath = value;
                RaisePropertyChanged(() => AllFileVersionCompareDestinationPath);
            }
        }
        
        public bool AutoSkipConfirmDialog
        {
            // A null Settings falls back to false through the ?? operator.
            get => Settings?.VersionCompareSettings.AutoSkipConfirmDialog ?? false;
            set
            {
                Settings.VersionCompareSettings.AutoSkipConfirmDialog = value;
                RaisePropertyChanged(() => AutoSkipConfirmDialog);
            }
        }
    }
}
