using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Ionic.Zlib;

namespace Releaser.Model
{
	[Serializable]
	public class ZipOperation
	{
		#region properties

		public Guid Id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string ActionGroupName { get; set; }

		public bool Activated { get; set; }

		public List<string> SourceFiles { get; set; }

		public string Excludes { get; set; }

		/// <summary>
		/// Not serialized; has to be rebuilt from Excludes after loading.
		/// </summary>
		[XmlIgnore]
		public List<string> ExcludesList { get; set; }

		public string SourceFolder { get; set; }

		public string DestinationFile { get; set; }

		public string PathInZipfile { get; set; }

		public bool Overwrite { get; set; }

		public bool AppendToExistingZipfile { get; set; }

		public bool AskForDestination { get; set; }

		/// <summary>
		/// Null means no compression level was chosen.
		/// </summary>
		public CompressionLevel? Compression { get; set; }

		public bool CreateZipContentFile { get; set; }

		/// <summary>
		/// Only EncryptedPassword is saved; the plain password exists in memory only.
		/// </summary>
		[XmlIgnore]
		public string Password { get; set; }

		public string EncryptedPassword { get; set; }

		#endregion properties
	}
}
