/*
 * Describes one zip step: which files or folder to pack, what to exclude, where the archive goes
 * and how it is written. The password is persisted only in encrypted form through
 * EncryptedPassword, and Password converts it on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Ionic.Zlib;

namespace Releaser.Model
{
    [Serializable]
    public class ZipOperation
    {
        #region Properties

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ActionGroupName { get; set; }
        public bool Activated { get; set; }
        public List<string> SourceFiles { get; set; }
        public string Excludes { get; set; }

        /// <summary>
        /// Not serialized. Reading splits Excludes on commas and drops empty parts, so "a,,b" gives
        /// "a" and "b", an empty string gives an empty list, and null gives null.
        /// </summary>
        [XmlIgnore]
        public List<string> ExcludesList
        {
            get => Excludes?.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
            set => Excludes = string.Join(",", value);
        }

        public string SourceFolder { get; set; }
        public string DestinationFile { get; set; }
        public string PathInZipfile { get; set; }
        public bool Overwrite { get; set; }
        public bool AppendToExistingZipfile { get; set; }
        public bool AskForDestination { get; set; }
        public CompressionLevel? Compression { get; set; }
        public bool CreateZipContentFile { get; set; }

        /// <summary>
        /// Not serialized. Each read runs Cryptor.Decrypt on EncryptedPassword and each write
        /// replaces it, so only the encrypted form is written out.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get { return Cryptor.Cryptor.Decrypt(EncryptedPassword, null, null, null); }
            set { EncryptedPassword = Cryptor.Cryptor.Encrypt(value, null, null, null); }
        }

        public string EncryptedPassword { get; set; }
        #endregion
        #region Constructor

        /// <summary>
        /// A new operation is active and set to overwrite, with an empty SourceFiles list and a
        /// fresh Id; Compression stays null.
        /// </summary>
        public ZipOperation()
        {
            Id = Guid.NewGuid();
            SourceFiles = new List<string>();
            Overwrite = true;
            Activated = true;
        }      
        #endregion
    }
}
