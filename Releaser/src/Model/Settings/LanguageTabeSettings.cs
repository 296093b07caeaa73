/*
 * Holds flags and paths for a language table reached through a connection string: whether it is
 * enabled, whether to create it and where its XML goes.
 */
using System.Runtime.CompilerServices;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
    public class LanguageTabeSettings
    {
        public bool LanguageTableEnabled { get; set; }

        public bool CreateLanguageTable { get; set; }

        public string LanguageTableConnectionString { get; set; }

        public string LanguageTableXmlDestinationPath { get; set; }
    }
}
