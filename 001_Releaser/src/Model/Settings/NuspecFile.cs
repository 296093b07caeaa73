using System;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class NuspecFile
    {
        private string _fileSourcePath;
        private string _nuspecDestinationPath;


        #region Properties
        /// <summary>
        /// New entries start active and are not content files.
        /// </summary>
        public bool Active { get; set; } = true;

        /// <summary>
        /// Plain store with no validation or notification.
        /// </summary>
        public string FileSourcePath
        {
            get => _fileSourcePath;
            
            set
            {
                _fileSourcePath = value;
            }
        }

        public string NuspecDestinationPath
        {
            get => _nuspecDestinationPath;
            
            set
            {
                _nuspecDestinationPath = value;
            }
        }

        public bool ContentFile { get; set; } = false;
        #endregion Properties

        /// <summary>
        /// Shows only the destination path.
        /// </summary>
        public override string ToString()
        {
            return $"{NuspecDestinationPath}";
        }
    }
}
