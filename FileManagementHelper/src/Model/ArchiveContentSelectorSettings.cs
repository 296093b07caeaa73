namespace FileManagementHelper.Model
{
    public class ArchiveContentSelectorSettings
    {
        /// <summary>
        /// Folder inside the archive to extract from.
        /// </summary>
        public string PathInArchive { get; set; }

        /// <summary>
        /// Selection criteria for the entries (e.g. "*.dll"); blank means "*.*".
        /// </summary>
        public string SearchMask { get; set; }

        /// <summary>
        /// Extract the content of PathInArchive directly into the destination, without the folder prefix.
        /// </summary>
        public bool ExtractRelative { get; set; }

        /// <summary>
        /// Destination used instead of the given one when not extracting relative.
        /// </summary>
        public string PathInDestination { get; set; }
    }
}
