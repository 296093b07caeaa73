using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AssemblyVersionChecker.Model
{
    [Serializable]
    public class AssemblyVersionInfo
    {
        public string AssemblyName { get; set; }
        public Version PreviousVersion { get; set; }
        public string AssemblyPath { get; set; }
        /// <summary>
        /// CurrentVersion and the two flags below are left out of the XML, so after a load they
        /// hold their defaults (null and false).
        /// </summary>
        [XmlIgnore]
        public Version CurrentVersion { get; set; }
        [XmlIgnore]
        public bool IgnoreVersionCheck { get; set; }
        [XmlIgnore]
        public bool IsMissing { get; }
        public AssemblyActionType Action { get; set; }
        public bool NeedsConfirmation { get; set; }
    }

    /// <summary>
    /// Root object written to and read from the previous-versions file.
    /// </summary>
    public class AssemblyVersions
    {
        public List<AssemblyVersionInfo> AssemblyInfos { get; set; }
    }
}
