// Stand-in for the maker's DTO library (EasDataTransfer), which no package registry serves:
// only the members that Releaser calls.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EasDataTransfer.DTO.Releaser
{
    /// <summary>
    /// What a release run produced, written as BuildInfo.json next to the protocol: who built which
    /// version where, with the built files and the NuGet packages the projects reference.
    /// </summary>
    public class BuildInfo
    {
        public DateTime Created { get; set; }

        public string Name { get; set; }

        public string ReleaserConfiguration { get; set; }

        public string Version { get; set; }

        public string WindowsUser { get; set; }

        public string WorkstationName { get; set; }

        public List<FileInfo> Files { get; set; }

        public List<NugetPackageVersion> NugetPackageVersions { get; set; }
    }

    /// <summary>One built file of a <see cref="BuildInfo"/>.</summary>
    public class FileInfo
    {
        public DateTime Created { get; set; }

        public string Filename { get; set; }

        public string FileVersion { get; set; }

        public string FileHash { get; set; }
    }

    /// <summary>A NuGet package a project references, with its version and where the reference was found.</summary>
    public class NugetPackageVersion
    {
        public enum PackageSource
        {
            PackageConfig,
            ProjectFile
        }

        public string PackageID { get; set; }

        public string Version { get; set; }

        public string SourceFile { get; set; }

        public string TargetFramework { get; set; }

        public PackageSource Source { get; set; }
    }

    /// <summary>The list of files packed into a zip file, written next to it as XML.</summary>
    public class ZipFileContent
    {
        public List<SingleFileInfo> SingleFileInfos { get; set; }
    }

    /// <summary>One file of a <see cref="ZipFileContent"/>.</summary>
    public class SingleFileInfo
    {
        public string Filename { get; set; }

        public string SourceFullFilePath { get; set; }

        /// <summary>System.Version has no parameterless constructor, so XML carries it as text (FileVersion element).</summary>
        [XmlIgnore]
        public Version FileVersion { get; set; }

        [XmlElement("FileVersion")]
        public string FileVersionText
        {
            get => FileVersion?.ToString();
            set => FileVersion = string.IsNullOrEmpty(value) ? null : Version.Parse(value);
        }

        public DateTime CreationDate { get; set; }

        public DateTime ModifyDate { get; set; }
    }
}
