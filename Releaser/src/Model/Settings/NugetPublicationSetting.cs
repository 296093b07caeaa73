/*
 * Describes one NuGet package publication: server, nuspec, API key, versioning rules and debugging
 * options, identified by a Guid. The members marked XmlIgnore hold runtime-only state, such as a
 * file watcher and computed paths, which XmlSerializer does not persist.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Releaser.Model.Settings
{
    public class NugetPublicationSetting
    {
        /// <summary>
        /// Each new instance gets a fresh Id; when a stored Id is read back, the public setter
        /// replaces it with that value.
        /// </summary>
        public NugetPublicationSetting()
        {
            Id = Guid.NewGuid();
        }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string NugetServerAdress { get; set; }
        public string NuspecPath { get; set; }
        public string PublishApiKey { get; set; }
        public string PathToDllForVersioning { get; set; }
        public bool DisableVersionIncrementCheck { get; set; }
        public NugetVersionIncrementType VersionIncrementType { get; set; }
        public bool EnableNugetDebugging { get; set; }
        public string NugetDebugPath { get; set; }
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
    }
}
