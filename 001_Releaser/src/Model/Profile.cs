using System;
using Releaser.Model.Settings;
using Settings = Releaser.Model.Settings.Settings;

namespace Releaser.Model
{
    /// <summary>
    /// Keeps the local and remote copy of one profile side by side, each with its own path and
    /// timestamps.
    /// </summary>
    public class Profile
    {
        private string _errorText;

        #region properties

        public DateTime Created { get; set; }

        public string FullPath { get; set; }
        public DateTime Modified { get; set; }

        public string Name { get; set; }

        public DateTime RemoteCreated { get; set; }

        public string RemoteFullPath { get; set; }
        public DateTime RemoteModified { get; set; }

        public ProfileStatus Status { get; set; }

        public Releaser.Model.Settings.Settings LocalProfile { get; set; }

        public Releaser.Model.Settings.Settings RemoteProfile { get; set; }

        /// <summary>
        /// Plain store with no change notification; bindings will not see updates.
        /// </summary>
        public string ErrorText
        {
            get => _errorText;

            set
            {
                _errorText = value;
            }
        }

        #endregion properties
    }
}
