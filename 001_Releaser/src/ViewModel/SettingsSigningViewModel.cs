using DevExpress.Xpf.Dialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Releaser.Model;
using Releaser.Model.PathVariables;
using Releaser.Model.Settings;

namespace Releaser.ViewModel
{
    public class SettingsSigningViewModel : ViewModelBase
    {
        /// <summary>
        /// Readonly, so it can be set only during construction.
        /// </summary>
        public readonly ViewModelLocator Locator;

        public SigningSettings Settings { get; set; }

        // Selected Staticsignfile
        public StaticSignFile SelectedStaticSignFile { get; set; }

        // Selected FolderToSign
        public FolderToSign SelectedFolderToSign { get; set; }

        #region Staticfile commands

        public RelayCommand TryAutoFill { get; }

        public RelayCommand ClearSettings { get; }

        public RelayCommand AddStaticFileToSign { get; }

        public RelayCommand ModifyStaticSignFile { get; }

        public RelayCommand RemoveStatigSignFile { get; }

        #endregion Staticfile commands

        #region FolderToSign commands

        public RelayCommand AddAutoSignFolder { get; }

        public RelayCommand ModifyAutoSingFolder { get; }

        public RelayCommand RemoveAutoSignFolder { get; }

        #endregion FolderToSign commands
    }
}
