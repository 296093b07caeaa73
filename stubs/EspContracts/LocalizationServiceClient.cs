// Stand-in for the maker's EspContracts library, which no package registry serves: only the members Releaser calls.
using System;
using System.Net.Http;
using EspContracts.ModelWCF.ParameterClasses;

namespace EspContracts.Client
{
    /// <summary>Client of the localization service at the address it is given.</summary>
    public class LocalizationServiceClient
    {
        private readonly string _address;

        public LocalizationServiceClient(string address)
        {
            _address = address;
        }

        /// <summary>
        /// Requests GET {address}/GetLocalization?productId=...&amp;exportType=... and returns the
        /// body: the language table of the product in the export type. An error status throws
        /// HttpRequestException.
        /// </summary>
        public byte[] GetLocalization(GetLocalizationParameter parameter)
        {
            using (var client = new HttpClient())
            {
                var uri = $"{_address.TrimEnd('/')}/GetLocalization?productId={parameter.ProductId}&exportType={parameter.ExportType}";
                return client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
            }
        }
    }
}
