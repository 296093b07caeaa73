using System.IO;
using EAS.DevExpressGenericDialogs.Helper;
using EasDataTransfer.DTO.Common;
using EspContracts.Client;
using EspContracts.ModelWCF.ParameterClasses;
using Settings = Releaser.Model.Settings.Settings;

namespace Releaser.Helper
{
    public static class LanguageTableHelper
    {
        /// <summary>
        /// Gets the language table of ProductID in ExportType from the localization service at
        /// EspAdress and writes it to LanguageFilePath, or, when that is empty, to
        /// Localization.locex in LanguageTableXmlDestinationPath (as settings version 8 derives
        /// it). A failed request throws.
        /// </summary>
        public static bool ExportLanguageTable(Settings settings, LogHelper logHelper, out OperationResult operationResult)
        {
            var languageTableSettings = settings.EspLanguageTabeSettings;
            var destinationFolder = languageTableSettings.LanguageTableXmlDestinationPath.ReplaceWildcards(settings);
            // Only a null resolved file path falls back to the destination folder.
            var filePath = languageTableSettings.LanguageFilePath.ReplaceWildcards(settings)
                           ?? (destinationFolder != null ? Path.Combine(destinationFolder, "Localization.locex") : null);
            if (filePath == null)
            {
                operationResult = new OperationResult(false, "No language table file path is set");
                logHelper.AddLog(operationResult.ShortMessage, LogType.Error);
                return false;
            }

            logHelper.AddLog($"Requesting language table of product {languageTableSettings.ProductID} ({languageTableSettings.ExportType}) from {languageTableSettings.EspAdress}");
            // The file is written only after the table arrives, so a failed request leaves any
            // existing file untouched.
            var languageTable = new LocalizationServiceClient(languageTableSettings.EspAdress).GetLocalization(new GetLocalizationParameter
            {
                ProductId = languageTableSettings.ProductID,
                ExportType = languageTableSettings.ExportType
            });

            // GetFullPath makes a bare file name resolve against the working directory; without it
            // GetDirectoryName returns an empty string, which CreateDirectory rejects.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            // An existing file is overwritten.
            File.WriteAllBytes(filePath, languageTable);
            logHelper.AddLog($"Language table written to {filePath}");
            operationResult = new OperationResult();
            return true;
        }
    }
}
