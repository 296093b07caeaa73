/*
 * Pairs a local settings profile file with an optional remote one and sets a ProfileStatus that
 * says which is valid or newer. The constructors take a local file alone, a local and remote pair,
 * or just a name, in which case nothing is read. ReadProfile deserializes each file it is given
 * and may set a new or invalid status with an error text. The two-file constructor then fills in
 * names, paths and timestamps and compares the LastSaved values.
 */
using System;
using System.IO;
using Releaser.Annotations;
using Releaser.Model.Settings;

namespace Releaser.Model {
    public class Profile {
        public DateTime       Created         { get; set; }
        public string?        FullPath        { get; set; }
        public DateTime       Modified        { get; set; }
        public string?        Name            { get; set; }
        public DateTime       RemoteCreated   { get; set; }
        public string?        RemoteFullPath  { get; set; }
        public DateTime       RemoteModified  { get; set; }
        public ProfileStatus  Status          { get; set; }
        public Settings.Settings?      LocalProfile    { get; set; }
        public Settings.Settings?      RemoteProfile   { get; set; }
        public string?        ErrorText       { get; set; }

        public Profile() {
        }

        /// <summary>
        /// Status is set to LocalProfile before the file is read, so an empty or unreadable file
        /// replaces it with NewProfile or LocalInvalid.
        /// </summary>
        public Profile(FileInfo localFileInfo) {
            Name     = Path.GetFileNameWithoutExtension(localFileInfo.FullName);
            Created  = localFileInfo.CreationTime;
            Modified = localFileInfo.LastWriteTime;
            FullPath = localFileInfo.FullName;
            Status   = ProfileStatus.LocalProfile;
            ReadProfile(localFileInfo, null);
        }

        public Profile([CanBeNull] FileInfo localFileInfo,
                       [CanBeNull] FileInfo? remoteFileInfo) {
            // With neither file given, the profile stays blank: it has no name or paths, and
            // Status keeps its default value.
            if (localFileInfo is null && remoteFileInfo is null) return;

            ReadProfile(localFileInfo,
                        remoteFileInfo);

            // A new or invalid local file returns here with only paths and name set. Because the
            // remote file is read after the local one, a RemoteInvalid status overwrites these two
            // and execution carries on below.
            if (    Status == ProfileStatus.LocalInvalid
                 || Status == ProfileStatus.NewProfile) {
                FullPath       = localFileInfo?.FullName;
                RemoteFullPath = remoteFileInfo?.FullName;
                Name           = Path.GetFileNameWithoutExtension(localFileInfo?.FullName);
                return;
            }

            // A missing pair returned earlier, so the local file is non-null here; for a
            // local-only profile the status is forced to LocalProfile.
            if (remoteFileInfo is null) {
                Name     = Path.GetFileNameWithoutExtension(localFileInfo!.FullName);
                Created  = localFileInfo.CreationTime;
                Modified = localFileInfo.LastWriteTime;
                FullPath = localFileInfo.FullName;
                Status   = ProfileStatus.LocalProfile;
                return;
            }

            // Remote only: RemoteProfile replaces any RemoteInvalid status set while reading, and
            // no local dates or path are recorded.
            if (localFileInfo is null) {
                Status = ProfileStatus.RemoteProfile;
                Name   = Path.GetFileNameWithoutExtension(remoteFileInfo.FullName);
            }
            else {
                // The three comparisons exclude each other, so only one status is kept. A missing
                // profile counts as DateTime.MinValue, so a saved local profile with an unreadable
                // remote one ends as LocalProfileNewer.
                if ((LocalProfile?.LastSaved ?? DateTime.MinValue) == (RemoteProfile?.LastSaved ?? DateTime.MinValue))
                    Status = ProfileStatus.ProfileUpToDate;

                if ((LocalProfile?.LastSaved ?? DateTime.MinValue) > (RemoteProfile?.LastSaved ?? DateTime.MinValue)) Status = ProfileStatus.LocalProfileNewer;

                if ((LocalProfile?.LastSaved ?? DateTime.MinValue) < (RemoteProfile?.LastSaved ?? DateTime.MinValue)) Status = ProfileStatus.RemoteProfileNewer;

                Name     = Path.GetFileNameWithoutExtension(localFileInfo.FullName);
                Created  = localFileInfo.CreationTime;
                Modified = localFileInfo.LastWriteTime;
                FullPath = localFileInfo.FullName;
            }
            RemoteCreated  = remoteFileInfo.CreationTime;
            RemoteModified = remoteFileInfo.LastWriteTime;
            RemoteFullPath = remoteFileInfo.FullName;
        }

        public Profile(string profileName) {
            Name = profileName;
        }

        /// <summary>
        /// The local and remote files are read independently, and the remote read runs second.
        /// </summary>
        private void ReadProfile([CanBeNull] FileInfo?  localFileInfo,
                                 [CanBeNull] FileInfo? remoteFileInfo = null) {
            var deserializer = new SerializeHelper.Deserializer();

            if (localFileInfo is not null) {
                // A zero-length local file is treated as a new profile and is not deserialized.
                if (localFileInfo.Length == 0) Status = ProfileStatus.NewProfile;
                else {
                    LocalProfile =
                        deserializer.OpenFromXml<Settings.Settings>(Path.GetDirectoryName(localFileInfo.FullName),
                                                           localFileInfo.Name,
                                                           out var parameter);
                    if (LocalProfile is null) {
                        Status    = ProfileStatus.LocalInvalid;
                        ErrorText = parameter.Error;
                    }
                }
            }

            if (remoteFileInfo is not null) {
                RemoteProfile =
                    deserializer.OpenFromXml<Settings.Settings>(Path.GetDirectoryName(remoteFileInfo.FullName),
                                                       remoteFileInfo.Name,
                                                       out var parameter);

                // Unlike the local branch, a null remote result counts as invalid only when the
                // deserializer also reports failure.
                if (RemoteProfile is null && !parameter.Successful) {
                    Status    = ProfileStatus.RemoteInvalid;
                    ErrorText = parameter.Error;
                }
            }
        }
    }
}
