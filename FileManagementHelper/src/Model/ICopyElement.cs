namespace FileManagementHelper.Model
{
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Something to copy; its Destination, when set, is used instead of the destination folder given to the Copier.
    /// </summary>
    public interface ICopyElement
    {
        /// <summary>
        /// Bytes to copy.
        /// </summary>
        long Size { get; }

        /// <summary>
        /// Files to copy.
        /// </summary>
        int ElementCount { get; }
    }

    /// <summary>
    /// A single file; Destination is the full path of the copy.
    /// </summary>
    public class FileToCopy : ICopyElement
    {
        public FileToCopy(string sourcePath, string destination = null)
        {
            SourcePath = sourcePath;
            Destination = destination;
            // Taken now: a moved source is gone once it is copied.
            Size = File.Exists(sourcePath) ? new FileInfo(sourcePath).Length : 0;
        }

        public string SourcePath { get; }

        public string Destination { get; }

        public long Size { get; }

        public int ElementCount => 1;
    }

    /// <summary>
    /// A folder with its subfolders; Destination is the folder that receives its content.
    /// </summary>
    public class DirectoryToCopy : ICopyElement
    {
        public DirectoryToCopy(string sourceDirectory, string destination = null)
        {
            SourceDirectory = sourceDirectory;
            Destination = destination;
        }

        public string SourceDirectory { get; }

        public string Destination { get; }

        public long Size => Directory.GetFiles(SourceDirectory, "*.*", SearchOption.AllDirectories).Sum(x => new FileInfo(x).Length);

        public int ElementCount => Directory.GetFiles(SourceDirectory, "*.*", SearchOption.AllDirectories).Length;
    }
}
