/*
 * Holds settings for fetching a language table from a service by product Guid and export type, and
 * where to write the result. ProductIDString gives a text view of ProductID for editing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Releaser.Annotations;
using static EspContracts.ModelWCF.ParameterClasses.GetLocalizationParameter;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class EspLanguageTabeSettings
    {
        public bool LanguageTableEnabled { get; set; }
        public bool CreateLanguageTable { get; set; }

        /// <summary>
        /// Not serialized. Reading gives ProductID in the default hyphenated Guid form. Writing
        /// keeps the previous ProductID when the text does not parse, so invalid input is ignored
        /// without an error.
        /// </summary>
        [XmlIgnore]
        public string ProductIDString
        {
            get => ProductID.ToString();
            set
            {
                if (Guid.TryParse(value, out var guid))
                    ProductID = guid;

            }
        }
        public string EspAdress { get; set; } = "https://esp.example/espservice.svc";
        public Guid ProductID { get; set; } = Guid.Empty;
        public LocalizationExportType ExportType { get; set; } = LocalizationExportType.XmlWithoutText;

        public string LanguageFilePath { get; set; }

        public string LanguageTableXmlDestinationPath { get; set; }
    }
}
