/*
 * Turns objects or raw bytes into encrypted byte arrays or URL-safe base64 strings and back.
 * Objects go through BinaryFormatter, then optional Deflate compression, then a CryptoStream. That
 * stream uses either a caller-supplied ICryptoTransform or one created from the shared DES
 * provider, and reading undoes these steps in reverse order. Each public method catches its
 * exceptions and returns them in an OperationResult, with the out value null on failure. A reader
 * must use the same compression flag and transform as the writer, because the output carries no
 * marker of either.
 */
using EasDataTransfer.DTO.Common;
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace SerializeHelper
{
    public static class CryptoHelper
    {
        /// <summary>
        /// Default IV and key for the shared provider, used whenever a method gets no
        /// customEncryption.
        /// </summary>
        static readonly byte[] IV = System.Text.ASCIIEncoding.ASCII.GetBytes("IVCHANGE");
        static readonly byte[] Key = System.Text.ASCIIEncoding.ASCII.GetBytes("CHANGEME");

        /// <summary>
        /// Without a custom transform, each call creates a new encryptor or decryptor from this one
        /// provider.
        /// </summary>
        static readonly DESCryptoServiceProvider _provider = new DESCryptoServiceProvider()
        {
            Key = Key,
            IV = IV,
        };

        /// <summary>
        /// The order is serialize, compress, encrypt. bytes is read only after the CryptoStream is
        /// disposed, because disposing writes the final padded block, and reading inside the using
        /// would lose it. ToArray still works on the MemoryStream after the CryptoStream has closed
        /// it.
        /// </summary>
        public static OperationResult SerializeToCryptedBytes<T>(T objectToSerialize, out Byte[] bytes, bool useCompression = true, ICryptoTransform customEncryption = null) where T : class
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(ms, customEncryption ?? _provider.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        if (useCompression)
                        {
                            using (var memoryStream = new MemoryStream())
                            {
                                BinaryFormatter bin = new BinaryFormatter();
                                bin.Serialize(memoryStream, objectToSerialize);

                                // The DeflateStream is disposed while the CryptoStream is still
                                // open, so its last compressed block reaches the cipher before the
                                // final block is written.
                                using (var zipStream = new DeflateStream(cryptoStream, CompressionLevel.Optimal))
                                {
                                    var buffer = memoryStream.ToArray();
                                    zipStream.Write(buffer, 0, buffer.Length);
                                }
                            }
                        }
                        else
                        {
                            BinaryFormatter bin = new BinaryFormatter();
                            bin.Serialize(cryptoStream, objectToSerialize);
                        }
                    }

                    bytes = ms.ToArray();

                    return new OperationResult();
                }
            }
            catch (Exception ex)
            {
                bytes = null;
                return new OperationResult(ex, false);
            }
        }

        /// <summary>
        /// Undoes SerializeToCryptedBytes: decrypt, then decompress, then deserialize. The binder
        /// is built from typeof(T). An object of another type becomes null through the as cast, and
        /// the result still reports success.
        /// </summary>
        public static OperationResult DeSerializeCryptedBytes<T>(byte[] objectToDeserialize, out T deserialized, bool decompressData = true, ICryptoTransform customEncryption = null) where T : class
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(objectToDeserialize))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(ms, customEncryption ?? _provider.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        if (decompressData)
                        {
                            using (var memoryStream = new MemoryStream())
                            {
                                //Decompress first (after the decryption)
                                using (var unzipStream = new DeflateStream(cryptoStream, CompressionMode.Decompress))
                                {
                                    unzipStream.CopyTo(memoryStream);
                                }

                                // CopyTo leaves the position at the end, so it is rewound before
                                // deserializing.
                                memoryStream.Position = 0;
                                BinaryFormatter binFormatter = new BinaryFormatter { Binder = new ExpectedTypesBinder(typeof(T)) };
                                deserialized = binFormatter.Deserialize(memoryStream) as T;

                                return new OperationResult();
                            }
                        }
                        else
                        {
                            BinaryFormatter bin = new BinaryFormatter { Binder = new ExpectedTypesBinder(typeof(T)) };
                            deserialized = bin.Deserialize(cryptoStream) as T;

                            return new OperationResult();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                deserialized = null;
                return new OperationResult(ex, false);
            }
        }

        /// <summary>
        /// The out string is set to null up front so every failure path returns null, and a failed
        /// serialization's result is passed through unchanged.
        /// </summary>
        public static OperationResult SerializeToCryptedBase64String<T>(T objectToSerialize, out string cryptedString, bool useCompression = true, ICryptoTransform customEncryption = null) where T : class
        {
            cryptedString = null;
            try
            {
                var serializeResult = SerializeToCryptedBytes(objectToSerialize, out byte[] bytes, useCompression, customEncryption);
                if (!serializeResult.Successful)
                    return serializeResult;

                cryptedString = Encode(bytes);
                return new OperationResult();
            }
            catch (Exception ex)
            {
                return new OperationResult(ex, false);
            }
        }

        /// <summary>
        /// Decode throws when the length leaves a remainder of 1 after division by 4; that
        /// exception is caught and returned as a failed result.
        /// </summary>
        public static OperationResult DeserializeCryptedBase64String<T>(string base64String, out T deserialized, bool decompressData = true, ICryptoTransform customEncryption = null) where T : class
        {
            deserialized = null;
            try
            {
                var bytes = Decode(base64String);
                var result = DeSerializeCryptedBytes(bytes, out deserialized, decompressData, customEncryption);
                if (!result.Successful)
                    return result;

                return new OperationResult();
            }
            catch (Exception ex)
            {
                return new OperationResult(ex, false);
            }
        }

        /// <summary>
        /// Compresses the whole array before encrypting it. If compression throws, Compress returns
        /// the input unchanged, so the output can be uncompressed even when useCompression is true.
        /// </summary>
        public static OperationResult EncryptBytes(byte[] bytesToEncrypt, out byte[] encryptedBytes, bool useCompression = true, ICryptoTransform customEncryption = null)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(ms, customEncryption ?? _provider.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(useCompression ? bytesToEncrypt.Compress() : bytesToEncrypt);
                    }

                    // Taken after the CryptoStream is disposed so that the final padded block is
                    // included.
                    encryptedBytes = ms.ToArray();
                }

                return new OperationResult();
            }
            catch (Exception ex)
            {
                encryptedBytes = null;
                return new OperationResult(ex, false);
            }
        }

        /// <summary>
        /// Decrypts byte by byte into a buffer, then decompresses the whole buffer. When
        /// decompression throws, the decrypted bytes come back unchanged.
        /// </summary>
        public static OperationResult DecryptCryptedBytes(byte[] bytesToDecrypt, out byte[] decryptedBytes, bool useDecompression = true, ICryptoTransform customEncryption = null)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (MemoryStream encryptionStream = new MemoryStream(bytesToDecrypt))
                    using (CryptoStream cryptoStream = new CryptoStream(encryptionStream, customEncryption ?? _provider.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        int data;

                        while ((data = cryptoStream.ReadByte()) != -1)
                            ms.WriteByte((byte)data);
                    }

                    decryptedBytes = useDecompression ? ms.ToArray().Decompress() : ms.ToArray();
                }

                return new OperationResult();
            }
            catch (Exception ex)
            {
                decryptedBytes = null;
                return new OperationResult(ex, false);
            }
        }

        /// <summary>
        /// Extension used by EncryptBytes: null gives null and any exception gives back the
        /// original array. The output is read after the DeflateStream is disposed, so the final
        /// block has been flushed into it.
        /// </summary>
        static byte[] Compress(this byte[] data)
        {
            if (data == null)
                return null;

            try
            {
                MemoryStream output = new MemoryStream();
                using (var dstream = new DeflateStream(output, CompressionLevel.Optimal))
                {
                    dstream.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
            catch
            {
                return data;
            }
        }

        /// <summary>
        /// Counterpart of Compress with the same null and exception handling, so data whose
        /// inflation throws is returned as it is.
        /// </summary>
        static byte[] Decompress(this byte[] data)
        {
            if (data == null)
                return null;

            try
            {
                MemoryStream input = new MemoryStream(data);
                MemoryStream output = new MemoryStream();
                using (var dstream = new DeflateStream(input, CompressionMode.Decompress))
                {
                    dstream.CopyTo(output);
                }

                return output.ToArray();
            }
            catch
            {
                return data;
            }
        }

        /// <summary>
        /// Produces base64url text: padding is dropped and the two characters that are not URL-safe
        /// are swapped. For example, 4 bytes encode to 8 base64 characters ending in ==, which
        /// become 6 characters here.
        /// </summary>
        static string Encode(byte[] input)
        {
            var output = Convert.ToBase64String(input);
            output = output.Split('=')[0]; // Remove any trailing '='s
            output = output.Replace('+', '-'); // 62nd char of encoding
            output = output.Replace('/', '_'); // 63rd char of encoding
            return output;
        }

        /// <summary>
        /// Undoes Encode by restoring the standard alphabet, then rebuilding the padding from the
        /// length. For example, 6 characters leave a remainder of 2, so == is added to make 8
        /// before standard decoding. A remainder of 1 cannot come from Encode and is rejected.
        /// </summary>
        static byte[] Decode(string input)
        {
            var output = input;
            output = output.Replace('-', '+'); // 62nd char of encoding
            output = output.Replace('_', '/'); // 63rd char of encoding
            switch (output.Length % 4) // Pad with trailing '='s
            {
                case 0: break; // No pad chars in this case
                case 2: output += "=="; break; // Two pad chars
                case 3: output += "="; break;  // One pad char
                default: throw new System.ArgumentOutOfRangeException("input", "Illegal base64url string!");
            }
            var converted = Convert.FromBase64String(output); // Standard base64 decoder
            return converted;
        }
    }
}
