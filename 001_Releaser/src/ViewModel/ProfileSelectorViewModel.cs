using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Releaser.Model;
using Releaser.Model.Profiles;
using Releaser.View;

namespace Releaser.ViewModel
{
    public class ProfileSelectorViewModel : ViewModelBase
    {
        #region Properties

        public List<Profile> Profiles { get; set; }

        public Profile SelectedProfile { get; set; }

        public bool SharedProfilesActive { get; set; }

        public RelayCommand Loaded { get; }

        /// <summary>
        /// Unregisters this instance from Profile messages; each read yields a new command.
        /// </summary>
        public RelayCommand Unloaded => new RelayCommand(() =>
        {
            Messenger.Default.Unregister<Profile>(this);
        });

        /// <summary>
        /// Single() throws when no ProfileSelector window or more than one is open.
        /// </summary>
        public RelayCommand Cancel { get; } =
            new RelayCommand(() => { Application.Current.Windows.OfType<ProfileSelector>().Single().Close(); });

        public RelayCommand Okay => new RelayCommand(() =>
        {
            // The message is an untyped list: first a one-item list with the default shared or
            // local profile, second the selected profile. Receivers rely on this order.
            Messenger.Default.Send(new List<object>
            {
                SharedProfilesActive
                    ? new List<Profile> { GlobalProfilesManager.DefaultSharedProfile }
                    : new List<Profile> { GlobalProfilesManager.DefaultLocalProfile },
                SelectedProfile
            });

            // Closing happens after sending, so handlers run while the selector is still open.
            Application.Current.Windows.OfType<ProfileSelector>().Single().Close();
        }, () => SelectedProfile != null);

        public RelayCommand NewProfile { get; }

        public RelayCommand ModifyProfile { get; }

        public RelayCommand DuplicateProfile { get; }

        public RelayCommand RemoveProfile { get; }

        public RelayCommand ExportProfile { get; }

        public RelayCommand ImportProfile { get; }

        public RelayCommand CopyRemoteProfileToLocal { get; }

        public RelayCommand CopyLocalProfileToRemote { get; }

        public RelayCommand OpenProfilesFolder { get; }

        public RelayCommand OpenSystemSettings { get; }

        #endregion Properties
    }
}
