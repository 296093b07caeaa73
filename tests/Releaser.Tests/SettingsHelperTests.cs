/*
 * Exercises SettingsHelper's static profile store against the real profiles folder. The tests
 * cover adding, listing, deleting and archiving profiles, joining a shared folder into the list,
 * saving a Settings profile and reading it back, and round-tripping the system settings and the
 * application state. Each profile name comes from NewName, which records it so Dispose can remove
 * that profile's files afterwards, even when a test fails midway. The shared-folder test restores
 * PathToSharedProfiles in a finally block, so later tests in the same collection list profiles
 * without that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Releaser.Helper;
using Releaser.Model;
using Releaser.Model.Settings;
using Xunit;

namespace Releaser.Tests
{
    /// <summary>
    /// The profile store. SettingsHelper keeps its state in statics, so every test class that uses it
    /// joins the collection "SettingsHelper" and they run one after another.
    /// </summary>
    [Collection("SettingsHelper")]
    public class SettingsHelperTests : IDisposable
    {
        /// <summary>
        /// Every name handed out by NewName, kept so Dispose can delete the matching files whether
        /// or not the test passed.
        /// </summary>
        private readonly List<string> _profiles = new List<string>();

        private string NewName()
        {
            // "N" formats the GUID as 32 hex digits without hyphens, so each name is "p" plus
            // those digits and names from different tests don't collide in the shared profiles
            // folder.
            var name = "p" + Guid.NewGuid().ToString("N");
            _profiles.Add(name);
            return name;
        }

        // The serializer joins folder and file with a backslash, as on Windows; on Linux that is another
        // file beside the folder, so both are removed.
        public void Dispose()
        {
            foreach (var name in _profiles)
            {
                // File.Delete raises no error for a file that is absent, so trying both spellings
                // is harmless when only one of them was written.
                File.Delete(Path.Combine(SettingsHelper.ProfilesPath, name + ".xml"));
                File.Delete(SettingsHelper.ProfilesPath + @"\" + name + ".xml");
            }
        }

        [Fact]
        public void AddProfile_IsListedAsNewProfile_DeleteArchivesItAndDropsItFromTheList()
        {
            // A new profile must be listed with status NewProfile and a FullPath of
            // ProfilesPath/name.xml. DeleteProfile then moves it into the archive folder, and the
            // test removes that archived copy itself because Dispose only looks in ProfilesPath.
            var name = NewName();

            SettingsHelper.AddProfile(name);
            // Single fails if the name is listed twice or not at all, so it also guards against
            // duplicate entries.
            var profile = SettingsHelper.LoadProfiles().Single(x => x.Name == name);

            Assert.Equal(ProfileStatus.NewProfile, profile.Status);
            Assert.Equal(Path.Combine(SettingsHelper.ProfilesPath, name + ".xml"), profile.FullPath);

            SettingsHelper.DeleteProfile(profile);

            Assert.DoesNotContain(SettingsHelper.LoadProfiles(), x => x.Name == name);
            // The archived file name carries a prefix before "-name.xml", so a wildcard finds it,
            // and Single proves exactly one archive copy was made.
            var archived = Directory.GetFiles(SettingsHelper.ProfilesArchivePath, "*-" + name + ".xml");
            Assert.Single(archived);
            File.Delete(archived[0]);
        }

        [Fact]
        public void LoadProfiles_WithSharedFolder_JoinsLocalAndSharedFilesByName()
        {
            // A fresh temp folder acts as the shared location. "both" exists locally and there,
            // "sharedOnly" exists only there. The local entry must keep NewProfile and gain a
            // RemoteFullPath; the shared-only entry must be RemoteProfile with no FullPath.
            var shared = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var both = NewName();
            var sharedOnly = NewName();
            SettingsHelper.AddProfile(both);
            // File.Create returns an open stream; disposing it at once leaves an empty file that
            // LoadProfiles can list and Directory.Delete can remove.
            File.Create(Path.Combine(shared, both + ".xml")).Dispose();
            File.Create(Path.Combine(shared, sharedOnly + ".xml")).Dispose();
            SettingsHelper.SystemSettings.PathToSharedProfiles = shared;
            try
            {
                var profiles = SettingsHelper.LoadProfiles();

                var local = profiles.Single(x => x.Name == both);
                Assert.Equal(ProfileStatus.NewProfile, local.Status);
                Assert.Equal(Path.Combine(shared, both + ".xml"), local.RemoteFullPath);
                var remote = profiles.Single(x => x.Name == sharedOnly);
                Assert.Equal(ProfileStatus.RemoteProfile, remote.Status);
                Assert.Null(remote.FullPath);
                Assert.Equal(Path.Combine(shared, sharedOnly + ".xml"), remote.RemoteFullPath);
            }
            finally
            {
                // Reset before the folder is deleted, so no later test in the collection lists
                // profiles from a path that no longer exists.
                SettingsHelper.SystemSettings.PathToSharedProfiles = null;
                Directory.Delete(shared, true);
            }
        }

        // LoadSettings cannot run here (its error branch calls DXMessageBox, a WPF type), so the saved
        // profile is read back the way Profile reads a listed profile file.
        [Fact]
        public void SaveSettings_WithChangedDate_WritesAReadableProfileWithTheSaveTime()
        {
            // The file name is relative to ProfilesPath, both for SaveSettings and for the
            // read-back, and since it comes from NewName, Dispose cleans it up.
            var file = NewName() + ".xml";
            var settings = new Settings(true) { Projectname = "App", SettingsVersion = 9 };
            settings.Solutions.Add(new Solution(true) { Name = "Main" });

            // Taking the time before saving brackets LastSaved: the stored value must lie between
            // this moment and the moment of the final assertion.
            var before = DateTime.Now;
            settings.SaveSettings(true, file);
            // OpenFromXml reports success or failure through result, whose Error text becomes the
            // assertion message, so a failed read shows its cause.
            var reloaded = new SerializeHelper.Deserializer().OpenFromXml<Settings>(SettingsHelper.ProfilesPath, file, out var result);

            Assert.True(result.Successful, result.Error);
            Assert.Equal("App", reloaded.Projectname);
            Assert.Equal(9, reloaded.SettingsVersion);
            Assert.Equal("Main", Assert.Single(reloaded.Solutions).Name);
            Assert.InRange(reloaded.LastSaved.Value, before, DateTime.Now);
        }

        // A profile other than the selected one (as LoadSettings with a file name sets it) is saved
        // into its own file, migrations included.
        [Fact]
        public void SaveSettings_WithoutFileName_WritesTheFileOfTheSettingsOwnProfile()
        {
            // Two distinct profiles: SelectedProfile points at one, the Settings' own Profile at
            // the other. The parameterless SaveSettings must write own.xml and leave selected.xml
            // unwritten.
            var selected = NewName();
            var own = NewName();
            SettingsHelper.SelectedProfile = new Profile(selected);

            new Settings(true) { Projectname = "Own", Profile = new Profile(own) }.SaveSettings();

            var deserializer = new SerializeHelper.Deserializer();
            Assert.Equal("Own", deserializer.OpenFromXml<Settings>(SettingsHelper.ProfilesPath, own + ".xml", out var result)?.Projectname);
            // Reading a file that was never written gives null here, so Null proves nothing went
            // to the selected profile's file.
            Assert.Null(deserializer.OpenFromXml<Settings>(SettingsHelper.ProfilesPath, selected + ".xml", out result));
        }

        [Fact]
        public void SystemSettings_FirstLoadMigratesDefaults_SaveStoresEachValueOnceAndReloads()
        {
            // The asserted values are what loading yields once the system settings are migrated to
            // SettingsVersion 2.
            SettingsHelper.LoadSystemSettings();

            Assert.Equal(2, SettingsHelper.SystemSettings.SettingsVersion);
            Assert.Equal(100, SettingsHelper.SystemSettings.CleanupLogsAfter);
            Assert.Equal("-Force -NonInteractive", SettingsHelper.SystemSettings.NugetCliArguments);
            Assert.Equal("/noprompt /recursive /all", SettingsHelper.SystemSettings.TfExcecuteParemeters);

            SettingsHelper.SystemSettings.NugetCliArguments = "-NonInteractive";
            SettingsHelper.SystemSettings.CleanupLogsAfter = 7;
            SettingsHelper.SaveSystemSettings();
            // Clearing the static before reloading ensures the values checked next come from the
            // saved file and not from the object that was just edited.
            SettingsHelper.SystemSettings = null;
            SettingsHelper.LoadSystemSettings();

            Assert.Equal("-NonInteractive", SettingsHelper.SystemSettings.NugetCliArguments);
            Assert.Equal(7, SettingsHelper.SystemSettings.CleanupLogsAfter);
            // Built with a backslash, the same way the serializer joins folder and file (see
            // Dispose). The XML must hold the value under the property's element and not under the
            // backing field's name, so each value is stored once.
            var xml = File.ReadAllText(SettingsHelper.SystemSettingsPath + @"\SystemSettings.xml");
            Assert.Contains("<NugetCliArguments>-NonInteractive</NugetCliArguments>", xml);
            Assert.DoesNotContain("_nugetCliArguments", xml);
        }

        [Fact]
        public void AppState_SavedAndLoadedBack()
        {
            // Loading first makes sure ApplicationState exists before its property is set.
            SettingsHelper.LoadAppState();
            SettingsHelper.ApplicationState.LastSelectedProfile = "Demo";

            SettingsHelper.SaveAppState();
            // Dropped so the assertion sees the value read back from storage, not the instance set
            // above.
            SettingsHelper.ApplicationState = null;
            SettingsHelper.LoadAppState();

            Assert.Equal("Demo", SettingsHelper.ApplicationState.LastSelectedProfile);
        }
    }
}
