using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
    /// <summary>
    /// The four operation lists have no initializer and stay null until assigned. No setter raises
    /// PropertyChanged.
    /// </summary>
    public class CopyAndZipSettings : INotifyPropertyChanged
    {
        public bool PreBuildEnabled { get; set; }
        public bool PostBuildEnabled { get; set; }
        /// <summary>
        /// Number of retries for each copy operation.
        /// </summary>
        public int CopyOperationRetries { get; set; }
        public List<CopyOperation> PreBuildCopyOperations { get; set; }
        public List<CopyOperation> PostBuildCopyOperations { get; set; }
        public List<ZipOperation> PreBuildZipOperations { get; set; }
        public List<ZipOperation> PostBuildZipOperations { get; set; }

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
