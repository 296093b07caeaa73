using DevExpress.Xpf.Dialogs;
using GalaSoft.MvvmLight;
using Releaser.Model;
using Releaser.Model.Settings;
using Releaser.Utilities;

namespace Releaser.ViewModel
{
    public class SettingsVersionCompareViewModel : ViewModelBase
    {
        public Settings Settings { get; set; }

        /// <summary>
        /// These values are separate from Settings; nothing shown copies them back into it.
        /// </summary>
        public bool VersionIncrementCheckEnabled { get; set; }

        public string CurrentFileCheckIncrementPath { get; set; }

        public string PreviousFileToCheckIncrementPath { get; set; }

        public string PrevVersionBuildinfoFilePath { get; set; }

        public bool AllFileVersionCompareEnabled { get; set; }

        public string AllFileVersionCompareDestinationPath { get; set; }

        /// <summary>
        /// When true, the confirmation dialog for version changes is meant to be skipped.
        /// </summary>
        public bool AutoSkipConfirmDialog { get; set; }
    }
}
