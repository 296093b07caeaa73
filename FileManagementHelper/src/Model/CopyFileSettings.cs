namespace FileManagementHelper.Model
{
    using System;

    public class CopyFileSettings
    {
        public bool Overwrite { get; set; }

        /// <summary>
        /// With Overwrite: check that all existing destination files can be written before copying.
        /// </summary>
        public bool CheckWriteAccess { get; set; }

        /// <summary>
        /// Move instead of copy.
        /// </summary>
        public bool RemoveSource { get; set; }

        public Action<Progress> OnPercentCompleted { get; set; }

        public Action<Progress> OnByteWritten { get; set; }
    }
}
