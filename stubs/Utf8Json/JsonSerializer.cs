// Stand-in for Utf8Json, which no package registry serves: only the members Releaser calls, handed on to System.Text.Json.
using System.Text.Json;

namespace Utf8Json
{
    /// <summary>
    /// Holds the UTF-8 bytes of a JSON document for <see cref="JsonSerializer.Deserialize{T}(ref JsonReader)"/>.
    /// </summary>
    public struct JsonReader
    {
        public JsonReader(byte[] bytes)
        {
            Bytes = bytes;
        }

        internal byte[] Bytes { get; }
    }

    public static class JsonSerializer
    {
        // Public fields count as well as public properties.
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static byte[] Serialize<T>(T value) => System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(value, Options);

        public static T Deserialize<T>(ref JsonReader reader) => System.Text.Json.JsonSerializer.Deserialize<T>(reader.Bytes, Options);

        public static T Deserialize<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, Options);
    }
}
