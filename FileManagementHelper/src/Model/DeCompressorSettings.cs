namespace FileManagementHelper.Model
{
    using System;

    public class DeCompressorSettings
    {
        public string ArchivePassword { get; set; }

        public bool OverwriteOnExtract { get; set; }

        /// <summary>
        /// Which part of the archive is extracted; null extracts all.
        /// </summary>
        public ArchiveContentSelectorSettings ArchiveContentSelectorSettings { get; set; }

        public Action<Progress> OnPercentCompleted { get; set; }

        public Action<Progress> OnByteWritten { get; set; }

        /// <summary>
        /// Bytes between two OnByteWritten calls (default 10 MiB).
        /// </summary>
        public long? OnByteWrittenExecutionBytes { get; set; }
    }
}
