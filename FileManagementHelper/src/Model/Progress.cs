namespace FileManagementHelper.Model
{
    /// <summary>
    /// Progress of a copy, compress or decompress job, passed to the progress callbacks.
    /// </summary>
    public class Progress
    {
        public int Percent { get; set; }

        public int CurrentEntry { get; set; }

        public int TotalEntries { get; set; }

        public double CurrentByte { get; set; }

        public long ByteTotal { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// When copying several elements: the progress of the file being copied.
        /// </summary>
        public Progress SingleElementProgress { get; set; }
    }
}
