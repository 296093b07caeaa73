using System;
using System.IO;
using System.Xml.Serialization;

namespace Releaser.Model.Settings
{
    public class NugetPublicationSetting
    {
        #region nugetsettings

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string NugetServerAdress { get; set; }

        public string NuspecPath { get; set; }

        public string PublishApiKey { get; set; }

        public string PathToDllForVersioning { get; set; }

        /// <summary>
        /// When true, the version increment check is skipped.
        /// </summary>
        public bool DisableVersionIncrementCheck { get; set; }

        public NugetVersionIncrementType VersionIncrementType { get; set; }

        #endregion nugetsettings

        #region debugSettings

        public bool EnableNugetDebugging { get; set; }

        public string NugetDebugPath { get; set; }

        #endregion debugSettings

        #region CalculatedProperties

        /// <summary>
        /// The following values are computed at run time and never saved to XML.
        /// </summary>
        [XmlIgnore]
        public string NugetDestinationPath { get; set; }

        [XmlIgnore]
        public FileSystemWatcher ChangeWatcher { get; set; }

        [XmlIgnore]
        public string DebugSourceFullPath { get; set; }

        [XmlIgnore]
        public string DestinationFullPath { get; set; }

        [XmlIgnore]
        public string BackupZipfilePath { get; set; }

        #endregion CalculatedProperties
    }
}
