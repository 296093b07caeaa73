/*
 * Holds options for generating a protocol: whether it runs, where it goes, which content kinds to
 * include and which project names to skip. The project names are kept as one comma-separated
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Releaser.Model.Settings
{
    [System.Serializable]
    public class ProtocolSettings
    {
        public ProtocolSettings()
        {
            SelectedProtocolContent=new List<ProtocolContent>();

        }

        public bool ProtocolGenerationEnabled { get; set; }
        public string ProtocolDestinationPath { get; set; }
        public string BuildInfoFilePath { get; set; }
        public List<ProtocolContent> SelectedProtocolContent { get; set; }
        public bool GenerateProtocolAfterPostBuild { get; set; }
        public string ProjectNamesToIgnoreCsv { get; set; }
        /// <summary>
        /// Returns a new list on each read, so editing it does not change ProjectNamesToIgnoreCsv.
        /// Null or blank text gives an empty list. Parts are not trimmed, so "A, B" yields "A" and
        /// " B".
        /// </summary>
        [XmlIgnore]
        public List<string> ProjectNamesToIgnoreList
        {
            get
            {
                if(string.IsNullOrWhiteSpace(ProjectNamesToIgnoreCsv))
                    return new List<string>();
                return ProjectNamesToIgnoreCsv.Split(',').ToList();
            }
        }
        /// <summary>
        /// Both directions copy into new lists. Writing casts each item back and throws
        /// InvalidCastException if any item is not a ProtocolContent; reading throws if
        /// SelectedProtocolContent was set to null.
        /// </summary>
        [XmlIgnore]
        public List<object> SelectedProtocolContentObjects
        {
            get => SelectedProtocolContent.Select(x => (object)x).ToList();
            set => SelectedProtocolContent = value.Select(x => (ProtocolContent)x).ToList();
        }
    }
}
