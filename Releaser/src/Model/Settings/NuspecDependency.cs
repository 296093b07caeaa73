/*
 * Describes one package dependency for a nuspec file: package id, version, target framework and
 * where it came from. New instances default to an exact-version dependency with automatic
 * versioning. ToString and NameWithOrigin build display keys from these fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using NuGet.Configuration;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class NuspecDependency
    {
        public NuspecDependency()
        {
            DependencyType = DependencyType.ExactVersion;
            AutoVersioning = true;
        }

        /// <summary>
        /// Runs the parameterless constructor first to get its defaults. Source and TargetFramework
        /// have no setter, so this is the only place they are set; other instances keep them null.
        /// </summary>
        public NuspecDependency(string package, string versionValue, string targetFramework, string origin, PackageSource source)
            : this()
        {
            PackageId = package;
            Version = versionValue;
            TargetFramework = targetFramework;
            Origin = origin;
            Source = source;
        }
        public bool AutoVersioning { get; set; }
        public DependencyType DependencyType { get; set; }

        /// <summary>
        /// Origin "Feed" and PackageId "Lib" give "Feed-Lib"; a null Origin gives "-Lib".
        /// </summary>
        public string NameWithOrigin => Origin + "-" + PackageId;

        public string Origin { get; set; }

        public PackageSource Source { get; }

        public string PackageId { get; set; }
        public string Version { get; set; }

        public string TargetFramework { get; }

        /// <summary>
        /// With AutoVersioning on, the stored Version is not shown: ExactVersion with "Lib" gives
        /// "ExactVersion-Lib-AutoVersion".
        /// </summary>
        public override string ToString()
        {
            var vs = AutoVersioning ? "AutoVersion" : Version;
            return $"{DependencyType}-{PackageId}-{vs}";
        }
    }
}
