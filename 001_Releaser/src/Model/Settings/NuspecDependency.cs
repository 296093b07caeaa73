using System;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class NuspecDependency
    {
        public bool AutoVersioning { get; set; } = false;
        public DependencyType DependencyType { get; set; } = DependencyType.DEFAULT;
        /// <summary>
        /// Combines PackageId and Origin into one key, so the same package from two origins stays
        /// distinct.
        /// </summary>
        public string NameWithOrigin => $@"pkg;{PackageId};orig;{Origin}";

        public string Origin { get; set; }

        /// <summary>
        /// Each read builds a new PackageSource named after Origin.
        /// </summary>
        public PackageSource Source => new()
        {
            name = Origin
        };

        /// <summary>
        /// Nugetserver original packageid
        /// </summary>
        public string PackageId { get; set; }

        public string Version { get; set; }
        /// <summary>
        /// Read-only and always empty.
        /// </summary>
        public string TargetFramework { get; } = string.Empty;

        public override string ToString()
        {
            return $"{PackageId}/{Version}";
        }
    }
}
