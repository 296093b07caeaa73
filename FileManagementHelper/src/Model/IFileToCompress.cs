namespace FileManagementHelper.Model
{
    /// <summary>
    /// Something to put into an archive.
    /// </summary>
    public interface IFileToCompress
    {
    }

    /// <summary>
    /// A file on disk; PathInArchive is the folder in the archive (blank: the root).
    /// </summary>
    public class FileToCompress : IFileToCompress
    {
        public string FilePath { get; set; }

        public string PathInArchive { get; set; }
    }

    /// <summary>
    /// A folder on disk with its subfolders; PathInArchive is the folder in the archive (blank: the root).
    /// </summary>
    public class DirectoryToCompress : IFileToCompress
    {
        public string DirectoryPath { get; set; }

        public string PathInArchive { get; set; }
    }

    /// <summary>
    /// Bytes stored as the entry named PathInArchive.
    /// </summary>
    public class ByteArrayToCompress : IFileToCompress
    {
        public byte[] FileContent { get; set; }

        public string PathInArchive { get; set; }
    }

    /// <summary>
    /// Text stored as the entry named PathInArchive.
    /// </summary>
    public class StringToCompress : IFileToCompress
    {
        public string StringFileContent { get; set; }

        public string PathInArchive { get; set; }
    }
}
