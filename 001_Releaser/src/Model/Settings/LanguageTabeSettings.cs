namespace Releaser.Model.Settings
{
    /// <summary>
    /// Has no language table address field, only a database connection string.
    /// </summary>
    public class LanguageTabeSettings
    {
        public bool LanguageTableEnabled { get; set; }

        public bool CreateLanguageTable { get; set; }

        public string LanguageTableConnectionString { get; set; }
        public string LanguageTableXmlDestinationPath { get; set; }
    }
}
