// Stand-in for Salar.Bois, which no package registry serves: only the members Releaser calls, handed on to MessagePack.
using System.IO;
using MessagePack;
using MessagePack.Resolvers;

namespace Salar.Bois
{
    /// <summary>
    /// Binary serializer for plain objects (public members, no attributes needed).
    /// </summary>
    public class BoisSerializer
    {
        private static readonly MessagePackSerializerOptions Options =
            MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);

        public void Serialize<T>(T obj, Stream output) => MessagePackSerializer.Serialize(output, obj, Options);

        public T Deserialize<T>(Stream objectData) => MessagePackSerializer.Deserialize<T>(objectData, Options);
    }
}
