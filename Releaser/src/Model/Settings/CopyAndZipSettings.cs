/*
 * Groups the copy and zip operation lists that run before and after a build, with on/off flags and
 * a retry count. The four list properties raise PropertyChanged when a different list instance is
 * assigned, and the two flags raise nothing. The retry count is kept in range lazily: reading it
 * replaces any value outside 1 to 10 with 5.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
    public class CopyAndZipSettings : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The four list fields start null; nothing in this class creates them.
        /// </summary>
        private List<CopyOperation> _preBuildCopyOperations;
        private List<CopyOperation> _postBuildCopyOperations;
        private List<ZipOperation> _preBuildZipOperations;
        private List<ZipOperation> _postBuildZipOperations;

        /// <summary>
        /// Plain auto-properties, so changing either flag raises no PropertyChanged event.
        /// </summary>
        public bool PreBuildEnabled { get; set; }
        public bool PostBuildEnabled { get; set; }

        /// <summary>
        /// The setter stores any int here; only the getter enforces the 1 to 10 range.
        /// </summary>
        private int _copyOperationRetries;

        public int CopyOperationRetries
        {
            get
            {
                // An out-of-range value is written back as 5 when read, so reading changes the
                // field. For example, 0 and 12 both read as 5 and stay 5, while 7 reads as 7.
                if (_copyOperationRetries >= 1 && _copyOperationRetries <= 10)
                    return _copyOperationRetries;

                return _copyOperationRetries = 5;
            }
            set => _copyOperationRetries = value;
        }

        public List<CopyOperation> PreBuildCopyOperations
        {
            get => _preBuildCopyOperations;
            set
            {
                // object.Equals compares List references. Reassigning the same list is ignored,
                // while a new list with identical contents still raises the event. Adding or
                // removing items inside a list never raises it.
                if (object.Equals(value, _preBuildCopyOperations)) return;
                _preBuildCopyOperations = value;
                OnPropertyChanged();
            }
        }

        public List<CopyOperation> PostBuildCopyOperations
        {
            get => _postBuildCopyOperations;
            set
            {
                if (object.Equals(value, _postBuildCopyOperations)) return;
                _postBuildCopyOperations = value;
                OnPropertyChanged();
            }
        }

        public List<ZipOperation> PreBuildZipOperations
        {
            get => _preBuildZipOperations;
            set
            {
                if (object.Equals(value, _preBuildZipOperations)) return;
                _preBuildZipOperations = value;
                OnPropertyChanged();
            }
        }

        public List<ZipOperation> PostBuildZipOperations
        {
            get => _postBuildZipOperations;
            set
            {
                if (object.Equals(value, _postBuildZipOperations)) return;
                _postBuildZipOperations = value;
                OnPropertyChanged();
            }
        }

        #region INotifyPropertyChanged members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
