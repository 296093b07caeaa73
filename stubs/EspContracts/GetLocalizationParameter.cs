// Stand-in for the maker's EspContracts library, which no package registry serves: only the members Releaser calls.
using System;

namespace EspContracts.ModelWCF.ParameterClasses
{
    /// <summary>Parameters of a localization export from the localization service.</summary>
    public class GetLocalizationParameter
    {
        /// <summary>The form the language table is exported in.</summary>
        public enum LocalizationExportType
        {
            XmlWithoutText,
            ModelWCF
        }

        /// <summary>The product whose language table is exported.</summary>
        public Guid ProductId { get; set; }

        public LocalizationExportType ExportType { get; set; }
    }
}
