namespace FileManagementHelper.Model
{
    using System;
    using Helper;
    using Ionic.Zip;

    public class CompressorSettings
    {
        public CompressionLevel? CompressionLevel { get; set; }

        public string ArchivePassword { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Called with the configured, still empty archive before any entry is added.
        /// </summary>
        public Action<ZipFile> OnCreatingZipfile { get; set; }

        public Action<Progress> OnPercentCompleted { get; set; }

        public Action<Progress> OnByteWritten { get; set; }

        /// <summary>
        /// Bytes between two OnByteWritten calls (default 1 MiB).
        /// </summary>
        public long? OnByteWrittenExecutionBytes { get; set; }
    }
}
