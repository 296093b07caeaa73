/*
 * Represents one pending NuGet package version change in a file: the package name, the current
 * version, the target version and the XML element to edit. The constructor compares the two
 * versions and sets ApplyUpdate to true only when the change is not a downgrade. ApplyUpdate
 * raises PropertyChanged so that listeners see each new value. ApplyChange copies the target
 * version into the element.
 */
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Releaser.Annotations;
using System.ComponentModel;

namespace Releaser.Model {
    public class NugetChange : INotifyPropertyChanged {
        private bool _applyUpdate;

        public bool ApplyUpdate { get => _applyUpdate; set { _applyUpdate = value; OnPropertyChanged(); } }

        public string BuildinfoVersion { get; }

        public string CurrentVersion { get; }

        public string Filename { get; }

        public string PackageName { get; }

        public XElement? XElement { get; }

        public bool IsDownlgreade { get; }

        public NugetChange(string  packageName,
                           string  currentVersionString,
                           string  buildinfoVersionString,
                           string  filename,
                           XElement? xElement) {
            PackageName       = packageName;
            CurrentVersion    = currentVersionString;
            BuildinfoVersion  = buildinfoVersionString;
            Filename          = filename;
            XElement          = xElement;

            // If either string fails to parse as System.Version, such as a version with a suffix
            // like "1.0.0-beta", IsDownlgreade stays false. The parts are compared as numbers, so
            // target 1.2.0 against current 1.10.0 counts as a downgrade.
            if (    System.Version.TryParse(BuildinfoVersion, out var   buildinfoVersion   )
                 && System.Version.TryParse(CurrentVersion,   out var   currentVersion     ))
                IsDownlgreade     = buildinfoVersion <  currentVersion;

            ApplyUpdate = !IsDownlgreade;

        }

        /// <summary>
        /// Edits only the in-memory element; nothing happens when there is no element or it lacks a
        /// Version (project file) or version (packages.config) attribute.
        /// </summary>
        public void ApplyChange() {
            (XElement?.Attribute("Version") ?? XElement?.Attribute("version"))?.SetValue(BuildinfoVersion);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
            PropertyChanged?.Invoke(this, new(propertyName));
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
