using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Releaser.Annotations;

namespace Releaser.Model
{
    public class NugetChange : INotifyPropertyChanged
    {
        public bool ApplyUpdate { get; set; }

        public string BuildinfoVersion { get; }

        public string CurrentVersion { get; }

        public string Filename { get; }

        public string PackageName { get; }

        public XElement XElement { get; }

        /// <summary>
        /// True only when both strings parse as System.Version and the build info version is lower;
        /// unparseable or null text gives false.
        /// </summary>
        public bool IsDownlgreade => Version.TryParse(CurrentVersion, out var currentVersion) &&
                                     Version.TryParse(BuildinfoVersion, out var buildinfoVersion) &&
                                     buildinfoVersion < currentVersion;

        /// <summary>
        /// Does nothing when BuildinfoVersion is null or empty. Otherwise it writes it into the
        /// element's "version" attribute, and skips elements without one.
        /// </summary>
        public void ApplyChange()
        {
            if (string.IsNullOrEmpty(BuildinfoVersion))
            {
                return;
            }

            XElement.Attributes().FirstOrDefault(e => e.Name == @"version")
                ?.SetValue(BuildinfoVersion);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged
    }
}
