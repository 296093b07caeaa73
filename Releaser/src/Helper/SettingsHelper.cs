/*
 * Stores the release tool's on-disk state under a per-user application-data folder: one XML
 * settings file per profile, one system settings file and the application state. The static
 * constructor builds every folder path from that root and creates the profiles folder, so the
 * other methods can assume it exists. AddProfile or the SelectedProfile setter creates profile
 * files empty. LoadSettings fills an empty file with defaults, deserializes it, attaches a Profile
 * and runs MigrateSettings. MigrateSettings raises the stored SettingsVersion one step at a time
 * and saves after each step. System settings follow the same load, migrate and save path through
 * LoadSystemSettings, MigrateSystemSettings and SaveSystemSettings.
 */
using DevExpress.Xpf.Core;
using DevExpress.Mvvm.Native;
using EAS.DevExpressGenericDialogs.Dialogs;
using EAS.DevExpressGenericDialogs.Model;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using Serializer = SerializeHelper.Serializer;
using Deserializer = SerializeHelper.Deserializer;
using SquirrelReleaseHelperStandard;
using Releaser.Model;
using Releaser.Model.Settings;
using SerializeHelper;
using EspContracts.ModelWCF.ParameterClasses;

namespace Releaser.Helper
{
    public static class SettingsHelper
    {
        /// <summary>
        /// Root folder; every other path below is combined under it, and AppStateHelper also writes
        /// here.
        /// </summary>
        public static readonly string AppDataPath;

        public static readonly string BackupProfilesPath;

        public static readonly string NugetTempPath;

        public static readonly string ProfilesPath;

        public static readonly string LogPath;

        /// <summary>
        /// Same folder as AppDataPath; SaveSystemSettings and LoadSystemSettings pass only this
        /// folder and no file name, so SerializeHelper picks the file name.
        /// </summary>
        public static readonly string SystemSettingsPath;

        public static readonly string ProfilesArchivePath;

        /// <summary>
        /// Has no initial value, so SelectedProfile reads null until it is set; LoadSettings and
        /// SaveSettings without a file name depend on it being set.
        /// </summary>
        private static Profile _selectedProfile;
        private static SystemSettings _systemSettings;

        public static Profile SelectedProfile
        {
            get => _selectedProfile;
            // Makes sure the matching file exists before the profile becomes selected, so a later
            // LoadSettings finds it; for a profile named "Main" this is ProfilesPath\Main.xml,
            // created empty.
            set
            {
                if (!File.Exists(Path.Combine(ProfilesPath, value.Name) + ".xml"))
                {
                    File.Create(Path.Combine(ProfilesPath, value.Name) + ".xml").Dispose();
                }

                _selectedProfile = value;
            }
        }

        /// <summary>
        /// Created lazily from SystemSettings(true) on first read, so LoadProfiles and
        /// SaveSystemSettings work even before LoadSystemSettings has run.
        /// </summary>
        public static SystemSettings SystemSettings { get => _systemSettings ?? (_systemSettings = new SystemSettings(true)); set => _systemSettings = value; }

        /// <summary>
        /// The null-conditional gives null when the custom section is missing or is not a
        /// NameValueCollection.
        /// </summary>
        private static string UpdateServerAdress => (ConfigurationManager.GetSection("customAppSettingsGroup/customAppSettings") as System.Collections.Specialized.NameValueCollection)
                                 ?.Get("UpdateServerAdress");

        /// <summary>
        /// Built once during type initialization with whatever address the configuration holds at
        /// that moment.
        /// </summary>
        public static SquirrelUpdateHelper SquirrelUpdateHelper { get; } = new SquirrelUpdateHelper(UpdateServerAdress);

        public static AppSettingsHelper<ApplicationState> AppStateHelper { get; }

        public static ApplicationState ApplicationState { get; set; }

        /// <summary>
        /// Only ProfilesPath is created here, which also creates AppDataPath; the backup and
        /// archive folders are created on demand by BackupSettings and DeleteProfile.
        /// </summary>
        static SettingsHelper()
        {
            AppDataPath             = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZENSANIA", "Releaser");

            BackupProfilesPath      = Path.Combine(AppDataPath, "ProfileBackup");
            NugetTempPath           = Path.Combine(AppDataPath, "NugetTemp");
            ProfilesPath            = Path.Combine(AppDataPath, "Profiles");
            LogPath                 = Path.Combine(AppDataPath, "Logs");
            SystemSettingsPath      = Path.Combine(AppDataPath);
            ProfilesArchivePath     = Path.Combine(AppDataPath, "ProfileArchive");

            AppStateHelper          = new AppSettingsHelper<ApplicationState>(AppDataPath, SerializeHelper.Model.SettingsFileType.XML);

            if (!Directory.Exists(ProfilesPath))
            {
                Directory.CreateDirectory(ProfilesPath);
            }
        }

        /// <summary>
        /// Does nothing when the file already exists. File.Create returns an open stream, which is
        /// disposed at once to release the handle; the zero-length file makes LoadSettings write
        /// defaults into it.
        /// </summary>
        public static void AddProfile(string profileName)
        {
            if (!File.Exists(Path.Combine(ProfilesPath, profileName) + ".xml"))
            {
                File.Create(Path.Combine(ProfilesPath, profileName) + ".xml").Dispose();
            }
        }

        /// <summary>
        /// Zips the whole profiles folder into a file named with the current date, hour and minute.
        /// Any exception is shown in an ExceptionDialog instead of reaching the caller.
        /// </summary>
        public static void BackupSettings()
        {
            try
            {
                using (var zip = new ZipFile())
                {
                    zip.AddDirectory(ProfilesPath);

                    // A no-op when the folder already exists.
                    Directory.CreateDirectory(BackupProfilesPath);

                    var zipFileName = $"ProfileBackup_{DateTime.Now:yyyyMMdd-HHmm}.zip";

                    zip.Save(Path.Combine(BackupProfilesPath, zipFileName));

                   DXMessageBox.Show("successfully created Backup " + zipFileName + ".", "Success", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                }
            }
            catch (Exception e) 
            {
                new ExceptionDialog(e, SaveErrorReportType.AutoSend).ShowDialog();
            }
        }

        /// <summary>
        /// Copies the file into the archive under a name prefixed with a timestamp down to the
        /// second, then deletes it. If File.Copy throws, the delete is never reached and the
        /// profile stays in place. A profile without a path is ignored.
        /// </summary>
        public static void DeleteProfile(Profile selectedProfile)
        {
            if (string.IsNullOrWhiteSpace(selectedProfile.FullPath))
                return;

            if(!Directory.Exists(ProfilesArchivePath))
                Directory.CreateDirectory(ProfilesArchivePath);

            File.Copy(selectedProfile.FullPath, Path.Combine(ProfilesArchivePath, $@"{DateTime.Now:yyyyMMdd_HHmmss}-{Path.GetFileName(selectedProfile.FullPath)}"));

            File.Delete(selectedProfile.FullPath);
        }

        public static List<Profile> LoadProfiles()
        {
            // FileInfo.Name includes the ".xml" extension, and that full name is the join key
            // below.
            var localFileInfos = Directory.GetFiles(ProfilesPath, "*.xml").Select(x => new FileInfo(x)).ToList();

            // Without a usable shared folder, only local profiles are returned, sorted by name.
            if (string.IsNullOrWhiteSpace(SystemSettings.PathToSharedProfiles) || !Directory.Exists(SystemSettings.PathToSharedProfiles))
            {
                return localFileInfos.Select(x => new Profile(x))
                                     .OrderBy(x => x.Name)
                                     .ToList();
            }


            var remoteFileInfos = Directory.GetFiles(SystemSettings.PathToSharedProfiles, "*.xml").Select(x => new FileInfo(x)).ToList();

            // Matches local and shared files by file name, so a name found in both folders yields
            // one Profile built from both FileInfos.
            var mergedFileInfo = localFileInfos.FullOuterJoin(remoteFileInfos,
                                                              x => x.Name,
                                                              x => x.Name,
                                                              (localFileInfo, remoteFileInfo, key) => new Profile(localFileInfo, remoteFileInfo))
                                               .ToList()
                                               .OrderBy(x => x.Name)
                                               .ToList();
            return mergedFileInfo;
        }

        /// <summary>
        /// Without a file name it loads the selected profile's file. With one, it loads that file
        /// from ProfilesPath and builds a new Profile from the name without extension and the
        /// file's last write time. It returns null after showing an error box when deserialization
        /// fails.
        /// </summary>
        public static Settings LoadSettings(string filename = null)
        {
            string profilenName = filename ?? SelectedProfile.Name + ".xml";

            string fullPath = Path.Combine(ProfilesPath, profilenName);

            if (!string.IsNullOrWhiteSpace(fullPath) && File.Exists(fullPath))
            {
                var settingFile = new FileInfo(fullPath);

                // An empty file, as created by AddProfile, gets a default Settings written first
                // so the deserializer reads a complete document.
                if (settingFile.Length == 0)
                {
                    var defaultSetting = new Settings(true);

                    new Serializer().SaveObjectToXml(defaultSetting,
                                                     ProfilesPath,
                                                     profilenName);
                }
            }

            // result reports whether reading succeeded and carries the error text shown below.
            var settings = new Deserializer().OpenFromXml<Settings>(ProfilesPath,
                                                                    out var result,
                                                                    new Settings(true),
                                                                    profilenName, true);

            if (!result.Successful)
            {
                DXMessageBox.Show("Settings could not be loaded:\n\n" + result.Error,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);

                return null;
            }

            // Must be set before MigrateSettings, because version 9 reads Profile.Modified and the
            // migration saves go to this profile's file.
            settings.Profile = filename == null ? SelectedProfile : new Profile(Path.GetFileNameWithoutExtension(fullPath)) { Modified = File.GetLastWriteTime(fullPath) };

            // Runs after the profile is attached, so callers always receive settings at the newest
            // version.
            MigrateSettings(settings);

            return settings;
        }

        public static void LoadSystemSettings()
        {
            // result is not checked here; whatever comes back is migrated and stored.
            var systemSettings = new Deserializer().OpenFromXml(SystemSettingsPath,
                                                                out var result,
                                                                new SystemSettings(true), 
                                                                null, true);
            MigrateSystemSettings(systemSettings);
            
            // If the deserializer returned null, this stores null and the SystemSettings getter
            // recreates defaults on its next read.
            SystemSettings = systemSettings;
        }

        public static void LoadAppState()
        {
            // Falls back to a new ApplicationState when nothing could be loaded.
            ApplicationState = AppStateHelper.LoadSettings() ?? new ApplicationState();
        }

        /// <summary>
        /// Each step saves through SaveSystemSettings, which also makes the passed object the
        /// current SystemSettings before LoadSystemSettings assigns it.
        /// </summary>
        private static void MigrateSystemSettings(SystemSettings settings)
        {
            if (settings == null)
                return;

            // A missing version counts as zero; such a file runs both steps and ends at version 2
            // after two saves.
            if (settings.SettingsVersion == null || settings?.SettingsVersion < 1)
            {
                settings.CleanupLogsAfter = 100; //From now on old logs will be deleted
                settings.SettingsVersion = 1;

                SaveSystemSettings(settings);
            }

            if (settings.SettingsVersion < 2)
            {
                settings.NugetCliArguments = "-Force -NonInteractive";                
                settings.TfExcecuteParemeters = "/noprompt /recursive /all";
                settings.SettingsVersion = 2;
                SaveSystemSettings(settings);
            }

        }

        /// <summary>
        /// The blocks are separate ifs, not else-ifs, so a file at version 3 runs steps 4 through 9
        /// in order and saves six times. Each save goes to settings.Profile's file. A new migration
        /// belongs at the end, keyed to the next version number.
        /// </summary>
        private static void MigrateSettings(Settings settings)
        {
            if (settings == null)
                return;

            if (settings.SettingsVersion == null || settings?.SettingsVersion < 1)
            {
                // Only solutions whose Id is empty get a new Guid; existing ids are kept.
                settings.Solutions.ForEach(x =>
                {
                    if (x.Id == Guid.Empty)
                    {
                        x.Id = Guid.NewGuid();
                    }
                });

                settings.SettingsVersion = 1;

                SaveSettings(settings);
            }

            if (settings.SettingsVersion < 2)
            {
                settings.Solutions.ForEach(x =>
                {
                    // A default comma-separated list of folders is filled in only where the
                    // pattern is blank.
                    if (string.IsNullOrWhiteSpace(x.CleanupPattern))
                    {
                        x.CleanupPattern = "\\obj,\\bin,\\Binaries,\\packages";
                    }
                });

                settings.SettingsVersion = 2;
                SaveSettings(settings);
            }

            if (settings.SettingsVersion < 3)
            {
                // Auto include is switched on only for profiles that already have an include path
                // configured.
                if (!string.IsNullOrWhiteSpace(settings?.NuspecGenerationSettings?.AutoIncludePath))
                {
                    settings.NuspecGenerationSettings.AutoIncludeEnabled = true;
                }

                settings.SettingsVersion = 3;
                SaveSettings(settings);
            }

            if (settings.SettingsVersion < 4)
            {
                // Marks every static nuspec file active.
                settings.NuspecGenerationSettings?.StaticNuspecFiles?.ForEach(x => x.Active = true);

                settings.SettingsVersion = 4;

                SaveSettings(settings);
            }

            if (settings.SettingsVersion < 5)
            {
                // Sets CleanRestore to false for every solution, whatever its earlier value.
                settings.Solutions?.ForEach(x => x.CleanRestore = false);

                settings.SettingsVersion = 5;
                SaveSettings(settings);
            }

            if (settings.SettingsVersion < 6)
            {
                // Repeats the empty-Id repair for any solution still without an Id.
                settings.Solutions?.Where(x => x.Id == Guid.Empty)
                        .ForEach(x => x.Id = System.Guid.NewGuid());

                settings.SettingsVersion = 6;
                SaveSettings(settings);
            }

            if (settings.SettingsVersion < 7)
            {
                // Only publications pointing at one specific old server address are moved to its
                // replacement; other addresses stay unchanged.
                settings.NugetPublications?.Where(x => x.NugetServerAdress == "http://nuget.vendor.example/api/v2/package")
                        .ForEach(x => x.NugetServerAdress = "https://nuget.vendor.example/v3/index.json");

                settings.SettingsVersion = 7;
                SaveSettings(settings);
            }

            if (settings.SettingsVersion < 8)
            {
                if (settings.EspLanguageTabeSettings != null)
                {
                    settings.EspLanguageTabeSettings.ExportType = GetLocalizationParameter.LocalizationExportType.ModelWCF;
                    // The file path is the destination folder plus a fixed file name, for example
                    // "C:\Lang" gives "C:\Lang\Localization.locex"; a null destination gives null.
                    settings.EspLanguageTabeSettings.LanguageFilePath = settings.EspLanguageTabeSettings.LanguageTableXmlDestinationPath is not null
                                                                                ? Path.Combine(settings.EspLanguageTabeSettings.LanguageTableXmlDestinationPath, "Localization.locex")
                                                                                : null;
                }

                settings.SettingsVersion = 8;
                SaveSettings(settings);
            }

            if(settings.SettingsVersion < 9)
            {
                if (settings.ProtocolSettings is not null)
                {
                    // Profiles that already export SerializedBuildInfo also get
                    // SerializedNugetVersions.
                    if (settings.ProtocolSettings.SelectedProtocolContent?.Any(x => x == ProtocolContent.SerializedBuildInfo) == true)
                    {
                        settings.ProtocolSettings.SelectedProtocolContent.Add(ProtocolContent.SerializedNugetVersions);
                    }
                }

                // Copies the profile's file time into LastSaved only when LastSaved is still
                // empty.
                settings.LastSaved ??= settings.Profile.Modified;

                settings.SettingsVersion = 9;
                SaveSettings(settings);
            }
        }

        /// <summary>
        /// Renames the file inside ProfilesPath; File.Move throws when a file with the new name
        /// already exists.
        /// </summary>
        public static void ModifyProfile(Profile selectedProfile, Profile newProfile)
        {
            File.Move(selectedProfile.FullPath, Path.Combine(ProfilesPath, newProfile.Name + ".xml"));
        }

        /// <summary>
        /// The file name is taken from the argument, else the attached profile, else the selected
        /// profile. LastSaved is not touched, so migration saves keep the stored timestamp.
        /// </summary>
        public static void SaveSettings(this Settings settings, string filename = null)
        {
            new Serializer().SaveObjectToXml(settings,
                                             ProfilesPath,
                                             filename ?? (settings.Profile ?? SelectedProfile).Name + ".xml");
        }

        /// <summary>
        /// Same target file as the overload above, but it can stamp LastSaved with the current time
        /// before writing.
        /// </summary>
        public static void SaveSettings(this Settings settings, bool setChangedDate, string filename = null)
        {
            if(setChangedDate)
            {
                settings.LastSaved = DateTime.Now;
            }

            new Serializer().SaveObjectToXml(settings,
                                             ProfilesPath,
                                             filename ?? (settings.Profile ?? SelectedProfile).Name + ".xml");

        }

        /// <summary>
        /// Replaces the current system settings only when an object is passed; with null it writes
        /// the current ones, created as defaults if none were loaded.
        /// </summary>
        public static void SaveSystemSettings(SystemSettings systemSettings = null)
        {
            if (systemSettings != null)
            {
                SystemSettings = systemSettings;
            }

            new Serializer().SaveObjectToXml(SystemSettings, SystemSettingsPath);
        }

        public static void SaveAppState()
        {
            // Writes whatever ApplicationState holds through the helper built in the static
            // constructor.
            AppStateHelper.SaveSettings(ApplicationState);
        }
    }
}
