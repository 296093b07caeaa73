using FileManagement;
using System;

namespace AssemblyVersionChecker.Model
{
    /// <summary>
    /// Describes one file by name, version, type and hash; no rule for filling these is enforced
    /// here.
    /// </summary>
    public class SingleFileInfo
    {
        public string Filename { get; set; }
        public Version FileVersion { get; set; }
        public SingleFileType Type { get; set; }
        public string FileHash { get; set; }
    }
}
