using System;
using System.Xml.Serialization;
using EspContracts.ModelWCF.ParameterClasses.GetLocalizationParameter;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class EspLanguageTabeSettings
    {
        public bool LanguageTableEnabled { get; set; }
        public bool CreateLanguageTable { get; set; }
        public LocalizationExportType ExportType { get; set; }
        public string EspAdress { get; set; }
        public Guid ProductID { get; set; }

        /// <summary>
        /// Not serialized; the setter throws on text that is not a valid Guid, and ProductID is the
        /// stored value.
        /// </summary>
        [XmlIgnore]
        public string ProductIDString { get => ProductID.ToString(); set => ProductID = new Guid(value); }
        public string LanguageFilePath { get; set; }
        public string LanguageTableXmlDestinationPath { get; set; }
    }
}
