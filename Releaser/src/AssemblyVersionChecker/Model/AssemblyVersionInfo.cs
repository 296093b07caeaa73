/*
 * Records one assembly's name, path, previous version and current version. The parameterized
 * constructor derives an Action and a NeedsConfirmation flag from these. The parameterless
 * constructor serves XML serialization and object initializers, and it leaves Action at its
 * default value. In XML, PreviousVersion is carried as text through PreviousVersionText, while
 * CurrentVersion, IgnoreVersionCheck and IsMissing are not stored.
 */
using System;

namespace AssemblyVersionChecker.Model
{
    [Serializable]
    public class AssemblyVersionInfo
    {
        public AssemblyVersionInfo()
        {
        }

        public AssemblyVersionInfo(string assemblyName, Version currentVersion,
            Version previousVersion, Version curentReleaseVersion = null)
        {
            AssemblyName = assemblyName;
            PreviousVersion = previousVersion;
            CurrentVersion = currentVersion;

            Action = AssemblyActionType.CHECKNOTPERFORMED;

            if (CurrentVersion != null && PreviousVersion == null)
            {
                Action = AssemblyActionType.ADD;
            }

            if (CurrentVersion == null && PreviousVersion != null)
            {
                Action = AssemblyActionType.REMOVE;
            }

            if (CurrentVersion != null && PreviousVersion != null)
            {
                if (CurrentVersion == PreviousVersion || CurrentVersion == curentReleaseVersion)
                {
                    Action = AssemblyActionType.OK;
                }

                if (CurrentVersion > PreviousVersion)
                {
                    Action = AssemblyActionType.UPGRADE;
                }

                if (CurrentVersion < PreviousVersion)
                {
                    Action = AssemblyActionType.DOWNGRADE;
                }
            }

            // Confirmation defaults to true, and added or removed assemblies keep it.
            NeedsConfirmation = true;

            if (IgnoreVersionCheck)
            {
                NeedsConfirmation = false;
            }
            if (CurrentVersion != null && PreviousVersion == null)
            {
                NeedsConfirmation = true;
            }
            if (CurrentVersion == null && PreviousVersion != null)
            {
                NeedsConfirmation = true;
            }

            if (CurrentVersion == PreviousVersion)
            {
                NeedsConfirmation = false;
            }
        }

        public string AssemblyName { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public Version PreviousVersion { get; set; }
        // System.Version has no setters, so XmlSerializer would store it as an empty element and read
        // it back as 0.0; the XML carries it as text instead.
        [System.Xml.Serialization.XmlElement("PreviousVersion")]
        public string PreviousVersionText { get => PreviousVersion?.ToString(); set => PreviousVersion = string.IsNullOrEmpty(value) ? null : Version.Parse(value); }
        /// <summary>
        /// Path of the file the record was created from.
        /// </summary>
        public string AssemblyPath { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public Version CurrentVersion { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool IgnoreVersionCheck { get; set; }

        /// <summary>
        /// True whenever no current version was found, which is the situation that gives REMOVE.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsMissing => CurrentVersion == null;

        public AssemblyActionType Action { get; set; }

        public bool NeedsConfirmation { get; set; }
    }
}
