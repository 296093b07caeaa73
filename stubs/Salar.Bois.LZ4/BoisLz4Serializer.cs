// Stand-in for Salar.Bois.LZ4, which no package registry serves: only the members Releaser calls, handed on to MessagePack with LZ4.
using System.IO;
using MessagePack;
using MessagePack.Resolvers;

namespace Salar.Bois.LZ4
{
    /// <summary>
    /// Binary serializer for plain objects, LZ4-compressed.
    /// </summary>
    public class BoisLz4Serializer
    {
        private static readonly MessagePackSerializerOptions Options =
            MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance)
                .WithCompression(MessagePackCompression.Lz4BlockArray);

        public void Pickle<T>(T obj, Stream output) => MessagePackSerializer.Serialize(output, obj, Options);

        public T Unpickle<T>(Stream objectData) => MessagePackSerializer.Deserialize<T>(objectData, Options);
    }
}
