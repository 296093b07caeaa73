using System;
using System.IO;

namespace SerializeHelper.Model
{
    /// <summary>
    /// A backup copy of a settings file, as AppSettingsHelper finds it in its backup folder.
    /// </summary>
    public class SettingsBackupFile
    {
        public SettingsBackupFile(string settingsFullpath)
        {
            SettingsFullpath = settingsFullpath;
            SettingsFilePath = Path.GetDirectoryName(settingsFullpath);
            SettingsFileName = Path.GetFileName(settingsFullpath);
            SettingsTime = File.GetLastWriteTime(settingsFullpath);
        }

        public string SettingsFullpath { get; }

        public string SettingsFilePath { get; }

        public string SettingsFileName { get; }

        public DateTime SettingsTime { get; }
    }
}
