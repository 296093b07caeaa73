/*
 * Describes one copy step: the source files or folder, the entries to exclude, the destination and
 * its overwrite and clearing flags, and how to unpack a zip archive. The class is marked
 * serializable. ExcludesList is ignored for XML, so only the comma-separated Excludes string is
 * stored. GetArchiveContentSelectorSettings turns the archive fields into a selector settings
 * object, or returns null when no archive filter is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FileManagementHelper.Model;

namespace Releaser.Model {
    [Serializable]
    public class CopyOperation {
        public Guid    Id          { get; set; }
        public string? Name        { get; set; }
        public string? Description { get; set; }

        public string? ActionGroupName { get; set; }

        public bool                 Activated   { get; set; }
        public List<string>         SourceFiles { get; set; }
        public string?              SourceFolder { get; set; }
        public string?              Excludes    { get; set; }

        public bool IsPostZipOperation { get; set; }

        [XmlIgnore]
        public List<string>? ExcludesList {
            // A null Excludes yields null, and entries are not trimmed: "a, b" gives "a" and " b".
            // Empty entries are dropped, so "" gives an empty list.
            get => Excludes?.Split(',', StringSplitOptions.RemoveEmptyEntries)
                            .ToList();
            // Writing an empty list stores an empty string, which the getter reads back as an
            // empty list, not as null.
            set => Excludes = string.Join(",", value);
        }

        public string? DestinationPath                { get; set; }
        public bool    Overwrite                      { get; set; }
        public bool    ClearDestinationBeforeCopy     { get; set; }
        public bool    AskForDestination              { get; set; }

        public bool    ExtractZipFile                 { get; set; }
        public string? ArchivePassword                { get; set; }
        public string? PathInsideArchive              { get; set; }
        public string? ArchiveSearchCriteria          { get; set; }
        public bool    ExtractRelative                { get; set; }

        /// <summary>
        /// Each new operation gets a fresh Id and an empty source list, and starts activated with
        /// Overwrite on; the other flags keep their default of false.
        /// </summary>
        public CopyOperation() {
            Id          = Guid.NewGuid();
            SourceFiles = new();
            Overwrite   = true;
            Activated   = true;
        }

        public ArchiveContentSelectorSettings? GetArchiveContentSelectorSettings() {
            // Returns settings only when the path inside the archive or the search mask has
            // non-whitespace text; ExtractRelative on its own produces no settings.
            if (    string.IsNullOrWhiteSpace(PathInsideArchive)
                 && string.IsNullOrWhiteSpace(ArchiveSearchCriteria)) return null;

            return new() {
                PathInArchive = PathInsideArchive,
                SearchMask    = ArchiveSearchCriteria,
                ExtractRelative = ExtractRelative,
            };
        }
    }
}
