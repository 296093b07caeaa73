/*
 * Describes one file to place in a nuspec, active by default, with source and destination paths
 * and a content-file flag.
 */
using System;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class NuspecFile
    {
        public bool Active { get; set; } = true;
        public string FileSourcePath { get; set; }
        public string NuspecDestinationPath { get; set; }
        public bool ContentFile { get; set; }

        public override string ToString()
        {
            // Shows only the file name, so "C:\out\a.dll" appears as "a.dll".
            return FileSourcePath == null ? "No File Path" : System.IO.Path.GetFileName(FileSourcePath);
        }
    }
}
