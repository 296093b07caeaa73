/*
 * Runs the language table export against an HttpListener on the loopback interface that answers as
 * the localization service. The constructor finds a free port by opening and closing a TcpListener
 * on port 0, then listens under the /esp/ prefix. Answer serves one request on a background task,
 * records its URL and replies with a fixed body. The test checks that the file holds that body
 * byte for byte and sits at the expected path. It also checks the query the helper sent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using EAS.DevExpressGenericDialogs.Helper;
using EspContracts.ModelWCF.ParameterClasses;
using Releaser.Helper;
using Releaser.Model.Settings;
using Xunit;

namespace Releaser.Tests
{
    /// <summary>
    /// The language table export against a localization service that the test runs on 127.0.0.1.
    /// The paths go through ReplaceWildcards (SettingsHelper), hence the collection.
    /// </summary>
    [Collection("SettingsHelper")]
    public class LanguageTableHelperTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "languagetable-" + Guid.NewGuid());
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _address;
        private string _requestedUrl;

        public LanguageTableHelperTests()
        {
            Directory.CreateDirectory(_root);
            // Port 0 lets the operating system pick a free port; it is released at once so the
            // HttpListener can take it.
            var portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            var port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();
            _address = $"http://127.0.0.1:{port}/esp/espservice.svc";
            // HttpListener matches by prefix, so this prefix covers the service address and every
            // path below it.
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/esp/");
            _listener.Start();
        }

        public void Dispose()
        {
            _listener.Close();
            Directory.Delete(_root, true);
        }

        /// <summary>Answers the next request with the given body.</summary>
        private void Answer(byte[] body) => Task.Run(() =>
        {
            // Blocks the background task until the helper's request arrives; the test reads the
            // recorded URL only after the export has returned.
            var context = _listener.GetContext();
            _requestedUrl = context.Request.Url.ToString();
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        });

        private Settings LanguageTableSettings(Guid productId, string languageFilePath) => new Settings
        {
            EspLanguageTabeSettings = new EspLanguageTabeSettings
            {
                EspAdress = _address,
                ProductID = productId,
                ExportType = GetLocalizationParameter.LocalizationExportType.ModelWCF,
                LanguageFilePath = languageFilePath,
                LanguageTableXmlDestinationPath = Path.Combine(_root, "xml")
            }
        };

        /// <summary>
        /// The table goes to LanguageFilePath, or without one to Localization.locex in
        /// LanguageTableXmlDestinationPath.
        /// </summary>
        [Theory]
        [InlineData("out/Product.locex", "out/Product.locex")]
        [InlineData(null, "xml/Localization.locex")]
        public void ExportLanguageTable_WritesTheServicesTableForTheProduct(string languageFile, string expectedFile)
        {
            var productId = Guid.NewGuid();
            // Arbitrary bytes, including a zero and 0xFF, so the comparison shows the response is
            // written unchanged.
            var table = new byte[] { 0x3C, 0x74, 0x3E, 0x00, 0xFF };
            Answer(table);

            var exported = LanguageTableHelper.ExportLanguageTable(
                LanguageTableSettings(productId, languageFile == null ? null : Path.Combine(_root, languageFile)), new LogHelper(), out var result);

            Assert.True(exported, result.ToString());
            Assert.Equal(table, File.ReadAllBytes(Path.Combine(_root, expectedFile)));
            // The helper appends GetLocalization to the configured address, with the product id
            // and the export type's name as query parameters.
            Assert.Equal($"{_address}/GetLocalization?productId={productId}&exportType=ModelWCF", _requestedUrl);
        }
    }
}
