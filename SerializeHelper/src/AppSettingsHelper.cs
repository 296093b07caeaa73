/*
 * Loads and saves one settings object of type T as an XML or binary file in a set folder, and
 * before each save copies the previous file to a dated .bak backup. The constructor fixes the
 * folder, file name, format and backup mode, and it scans the backup folder once. SaveSettings
 * first copies the existing file to a dated backup. It then deletes the oldest backups down to
 * NumberOfSettingsBackups, refreshes SettingsBackupFiles, and only then writes the new contents.
 * LoadSettings reads either the main file or a chosen backup, and export and import leave file
 * selection to caller callbacks. Results are reported through the optional delegate properties
 * rather than thrown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SerializeHelper.Model;
using System.Globalization;
using System.Linq;

namespace SerializeHelper
{
    /// <summary>
    /// T is constrained to a class, so a read that is not attempted can return null through
    /// default.
    /// </summary>
    public class AppSettingsHelper<T> where T : class
    {
        private readonly string _settingsPath;
        private readonly SettingsFileType _settingsFileType;
        /// <summary>
        /// Folder that backups are written to and scanned from; it equals _settingsPath unless a
        /// non-blank custom backup path was given.
        /// </summary>
        private readonly string _backupSettingsPath;
        /// <summary>
        /// Name of the settings file inside _settingsPath; it defaults to Settings.config for XML
        /// and Settings.bin for binary.
        /// </summary>
        private readonly string _filename;
        private BackupSettingsType _backupSettingsType;

        /// <summary>
        /// Passed to every Deserializer call in LoadSettings and ImportSettings.
        /// </summary>
        public T DefaultSettings { get; set; }
        /// <summary>
        /// Null when the backup folder did not exist at the last scan. The list is rescanned only
        /// in the constructor and after SaveSettings makes a new backup copy.
        /// </summary>
        public List<SettingsBackupFile> SettingsBackupFiles { get; private set; }

        public delegate void LoadSettingsFailedDelegate(Exception exception);
        public delegate void LoadedSettingsSuccessDelegate();
        public delegate void SaveSettingsFailedDelegate(Exception exception);
        public delegate void BackupSettingsFailedDelegate(Exception exception);
        public delegate void ExportFailedDelegate(Exception exception);
        public delegate void ExportSuccessDelegate();
        public delegate void ImportFailedDelegate(Exception exception);
        public delegate void ImportSuccessDelegate();
        /// <summary>
        /// Callbacks are invoked with the null-conditional operator, so an unset one is skipped;
        /// failures show up only here, not as exceptions to the caller.
        /// </summary>
        public LoadSettingsFailedDelegate LoadSettingsFailed { get; set; }
        public LoadedSettingsSuccessDelegate LoadedSettingsSuccess { get; set; }
        public SaveSettingsFailedDelegate SaveSettingsFailed { get; set; }
        public BackupSettingsFailedDelegate BackupSettingsFailed { get; set; }
        public ExportFailedDelegate ExportFailed { get; set; }
        public ExportSuccessDelegate ExportSuccess { get; set; }
        public ImportFailedDelegate ImportFailed { get; set; }
        public ImportSuccessDelegate ImportSuccess { get; set; }

        /// <summary>
        /// Reads from the backup's path and name when backupFile is given, else from the configured
        /// folder and file, and raises exactly one of LoadSettingsFailed or LoadedSettingsSuccess.
        /// An unrecognised file type raises neither and returns null.
        /// </summary>
        public T LoadSettings(SettingsBackupFile backupFile = null)
        {
            switch (_settingsFileType)
            {
                case SettingsFileType.XML:
                    var xmlResult = new Deserializer()
                        .OpenFromXml<T>(backupFile?.SettingsFilePath ?? _settingsPath, out var xmlReturnParameter, DefaultSettings,
                                backupFile?.SettingsFileName ?? _filename);
                    if (!xmlReturnParameter.Successful)
                    {
                        LoadSettingsFailed?.Invoke(xmlReturnParameter.Exception);
                    }
                    else
                    {
                        LoadedSettingsSuccess?.Invoke();
                    }
                    return xmlResult;
                case SettingsFileType.Binary:

                    var binResult = new Deserializer()
                        .OpenFromBinary<T>(backupFile?.SettingsFilePath ?? _settingsPath, out var binReturnParameter, DefaultSettings,
                            backupFile?.SettingsFileName ?? _filename);
                    if (!binReturnParameter.Successful)
                    {
                        LoadSettingsFailed?.Invoke(binReturnParameter.Exception);
                    }
                    else
                    {
                        LoadedSettingsSuccess?.Invoke();
                    }

                    return binResult;

            }

            return default;
        }

        /// <summary>
        /// Backup and save run in separate try blocks, so a failed backup is reported through
        /// BackupSettingsFailed and the new settings are still written.
        /// </summary>
        public void SaveSettings(T settings)
        {
            try
            {
                // A backup is made only when a settings file already exists, a backup limit is set
                // and backups are enabled; the copy therefore holds the contents from before this
                // save.
                if (File.Exists(_settingsPath + @"\" + _filename) && NumberOfSettingsBackups != null && _backupSettingsType != BackupSettingsType.None)
                {
                    string datedFile = CreateDatedFile(_filename, _backupSettingsType);

                    // An existing dated file means this period already has a backup. Daily and
                    // Weekly therefore keep only the first save of each day or week, and EverySave
                    // names are per second, so two saves in the same second also make one copy.
                    if (!File.Exists(datedFile))
                    {
                        if (!Directory.Exists(Path.GetDirectoryName(datedFile)))
                            Directory.CreateDirectory(Path.GetDirectoryName(datedFile));

                        File.Copy(_settingsPath + @"\" + _filename, datedFile);

                        // Trimming and the list refresh happen only after a new copy was made.
                        CleanupBackupFiles();

                        SettingsBackupFiles = LoadBackupSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                BackupSettingsFailed?.Invoke(ex);
            }


            try
            {
                switch (_settingsFileType)
                {
                    case SettingsFileType.XML:
                        var saveXmlResult = new Serializer().SaveObjectToXml(settings, _settingsPath, _filename);
                        if (!saveXmlResult.Successful)
                        {
                            SaveSettingsFailed?.Invoke(saveXmlResult.Exception);
                        }
                        break;
                    case SettingsFileType.Binary:
                        var saveBinResult = new Serializer().SaveObjectToBinary(settings, _settingsPath, _filename);
                        if (!saveBinResult.Successful)
                        {
                            SaveSettingsFailed?.Invoke(saveBinResult.Exception);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                SaveSettingsFailed?.Invoke(ex);
            }
        }

        /// <summary>
        /// onExport receives suggested dialog settings and returns true to go ahead. The file name
        /// is then read back from the parameters, so a path the callback chose there is the one
        /// written. The default name embeds the current local time to the minute.
        /// </summary>
        public void ExportSettings(T settings, Func<ExportSettingsParameters, bool> onExport, string exportFilename = null)
        {
            var exportSettingsDlgParams = new ExportSettingsParameters()
            {
                DefaultExt = ".bak",
                Filter = "Backup files (*.bak)|*.bak",
                FileName = !string.IsNullOrWhiteSpace(exportFilename) ? exportFilename : $"Export-({string.Format("{0:dd-MM-yyyy_HH-mm}", DateTime.Now)})"
            };

            if (onExport?.Invoke(exportSettingsDlgParams) == true)
            {
                // The full path is split into directory and file name because the Serializer calls
                // take them separately.
                var filename = exportSettingsDlgParams.FileName;
                try
                {
                    switch (_settingsFileType)
                    {
                        case SettingsFileType.XML:
                            var exportXmlResult = new Serializer().SaveObjectToXml(settings, Path.GetDirectoryName(filename), Path.GetFileName(filename));
                            if (!exportXmlResult.Successful)
                            {
                                ExportFailed?.Invoke(exportXmlResult.Exception);
                                // Returning here keeps ExportSuccess from firing after a reported
                                // failure.
                                return;
                            }
                            break;
                        case SettingsFileType.Binary:
                            var exportBinResult = new Serializer().SaveObjectToBinary(settings, Path.GetDirectoryName(filename), Path.GetFileName(filename));
                            if (!exportBinResult.Successful)
                            {
                                ExportFailed?.Invoke(exportBinResult.Exception);
                                return;
                            }
                            break;
                    }

                    ExportSuccess?.Invoke();
                }
                catch (Exception ex)
                {
                    ExportFailed?.Invoke(ex);
                }
            }
        }

        /// <summary>
        /// Returns null without any callback when onImportSettings is null, returns null, or
        /// reports Success false. Otherwise the chosen file is read in this helper's format, and
        /// exactly one of ImportFailed or ImportSuccess is raised.
        /// </summary>
        public T ImportSettings(Func<ImportSettingsParamters, ImportSettingsReturnParamters> onImportSettings)
        {
            var importSettingsDlgParams = new ImportSettingsParamters()
            {
                DefaultExt = ".bak",
                Filter = "Backup files (*.bak)|*.bak"
            };
            var open = onImportSettings?.Invoke(importSettingsDlgParams);

            if (open?.Success ?? false)
            {
                var filename = open.FileName;

                switch (_settingsFileType)
                {
                    case SettingsFileType.XML:
                        var xmlResult = new Deserializer()
                              .OpenFromXml<T>(Path.GetDirectoryName(filename), out var xmlReturnParameter, DefaultSettings,
                                  Path.GetFileName(filename));
                        if (!xmlReturnParameter.Successful)
                        {
                            ImportFailed?.Invoke(xmlReturnParameter.Exception);
                        }
                        else
                        {
                            ImportSuccess?.Invoke();
                        }
                        return xmlResult;
                    case SettingsFileType.Binary:
                        var binResult = new Deserializer()
                                .OpenFromBinary<T>(Path.GetDirectoryName(filename), out var binReturnParameter, DefaultSettings,
                                    Path.GetFileName(filename));
                        if (!binReturnParameter.Successful)
                        {
                            ImportFailed?.Invoke(binReturnParameter.Exception);
                        }
                        else
                        {
                            ImportSuccess?.Invoke();
                        }

                        return binResult;
                }
            }

            return default;
        }

        /// <summary>
        /// Maximum number of backups kept by CleanupBackupFiles; setting it to null turns off both
        /// copying and trimming in SaveSettings.
        /// </summary>
        public int? NumberOfSettingsBackups { get; set; } = 10;

        /// <summary>
        /// Folder, format, file name and backup folder are set only here. The first
        /// SettingsBackupFiles scan also happens here, so the list is null if the backup folder
        /// does not exist yet.
        /// </summary>
        public AppSettingsHelper(string settingsPath, SettingsFileType settingsFileType, string customFilename = null, BackupSettingsType backupSettingsType = BackupSettingsType.None, string customBackupPath = null)
        {
            _settingsPath = settingsPath;
            _settingsFileType = settingsFileType;
            _backupSettingsType = backupSettingsType;
            _backupSettingsPath = string.IsNullOrWhiteSpace(customBackupPath) ? settingsPath : customBackupPath;

            switch (settingsFileType)
            {
                case SettingsFileType.XML:
                    _filename = string.IsNullOrWhiteSpace(customFilename) ? "Settings.config" : customFilename;
                    break;
                case SettingsFileType.Binary:
                    _filename = string.IsNullOrWhiteSpace(customFilename) ? "Settings.bin" : customFilename;
                    break;
            }

            SettingsBackupFiles = LoadBackupSettings();
        }

        /// <summary>
        /// Builds the backup path from the file name without its extension, so Settings.config with
        /// Daily becomes Settings-Backup- plus yyyyMMdd plus .bak in the backup folder. The period
        /// in the name decides how often SaveSettings makes a new copy. None and unknown modes fall
        /// back to a per-second stamp.
        /// </summary>
        private string CreateDatedFile(string name, BackupSettingsType backupSettingsType)
        {
            var filenameWithoutExtension = Path.GetFileNameWithoutExtension(name);
            switch (backupSettingsType)
            {
                case BackupSettingsType.Daily:
                    return Path.Combine(_backupSettingsPath, $"{filenameWithoutExtension}-Backup-{DateTime.Now:yyyyMMdd}.bak");
                case BackupSettingsType.Weekly:
                    // The week number is not zero-padded, so week 5 gives the four-digit year
                    // followed by 5, and week 12 gives the year followed by 12.
                    return Path.Combine(_backupSettingsPath, $"{filenameWithoutExtension}-Backup-{DateTime.Now:yyyy}{GetWeekOfYear(DateTime.Now)}.bak");
                case BackupSettingsType.EverySave:
                    return Path.Combine(_backupSettingsPath, $"{filenameWithoutExtension}-Backup-{DateTime.Now:yyyyMMddHHmmss}.bak");
                case BackupSettingsType.None:
                    return Path.Combine(_backupSettingsPath, $"{filenameWithoutExtension}-Backup-{DateTime.Now:yyyyMMddHHmmss}.bak");
            }

            return Path.Combine(_backupSettingsPath, $"{filenameWithoutExtension}-Backup-{DateTime.Now:yyyyMMddHHmmss}.bak");
        }

        /// <summary>
        /// Returns null instead of an empty list when the folder is missing. The filter tests the
        /// full path, so any .bak file there whose path contains -Backup- counts toward the limit,
        /// whichever settings file it came from.
        /// </summary>
        private List<SettingsBackupFile> LoadBackupSettings()
        {
            if (!Directory.Exists(_backupSettingsPath))
                return null;

            var files = Directory.GetFiles(_backupSettingsPath)?.Where(x => x.Contains("-Backup-") && x.EndsWith(".bak"))
                ?.Select(x => new SettingsBackupFile(x))?.ToList();

            return files;
        }

        /// <summary>
        /// Deletes the oldest backup by SettingsTime and rescans the folder after each delete,
        /// until the count is at most the limit. With a limit of 10 and 12 files, two passes remove
        /// the two oldest.
        /// </summary>
        private void CleanupBackupFiles()
        {
            if (NumberOfSettingsBackups == null)
                return;

            List<SettingsBackupFile> settingsBackupFiles = LoadBackupSettings();
            while (settingsBackupFiles.Count > NumberOfSettingsBackups)
            {
                var file2Delete = settingsBackupFiles.OrderBy(x => x.SettingsTime).First();
                File.Delete(file2Delete.SettingsFullpath);

                settingsBackupFiles = LoadBackupSettings();
            }
        }

        /// <summary>
        /// Moving Monday to Wednesday forward three days, onto the same week's Thursday to
        /// Saturday, makes the FirstFourDayWeek rule with a Monday start return the ISO 8601 week
        /// number. This holds even for days at the turn of the year that belong to the next year's
        /// week 1.
        /// </summary>
        private int GetWeekOfYear(DateTime time)
        {
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            if ((day >= DayOfWeek.Monday) && (day <= DayOfWeek.Wednesday))
            {
                time = time.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
    }
}
