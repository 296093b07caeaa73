/*
 * Holds one file's name, version, type and hash, and it can be created without arguments.
 */
using System;

namespace AssemblyVersionChecker.Model
{
    public class SingleFileInfo
    {
        public string Filename { get; set; }
        public Version FileVersion { get; set; }
        public SingleFileType Type { get; set; }
        public string FileHash { get; set; }

        public SingleFileInfo()
        {

        }
    }
}
