using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using SerializeHelper.Model;
using Utf8Json;
using Salar.Bois;
using Salar.Bois.LZ4;

namespace SerializeHelper
{
    /// <summary>
    /// Serializer: writes the files that <see cref="Deserializer"/> reads (same file names, same path join).
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Serialize an object into an XML file (default file name: typeof(T).Name + ".xml")
        /// </summary>
        public SerializeHelperReturnParameter SaveObjectToXml<T>(T objectToSave, string path, string specificFilename = null)
        {
            try
            {
                // Only null takes the default name. For List<int>, typeof(T).Name is "List`1", so
                // lists of any element type share one file.
                if (specificFilename == null) specificFilename = typeof(T).Name + ".xml";
                // The literal backslash join must match Deserializer. With append false an
                // existing file is overwritten, and Encoding.UTF8 writes a byte order mark.
                using (var streamWriter = new StreamWriter(path + @"\" + specificFilename, false, Encoding.UTF8))
                {
                    // The XmlSerializer(Type) constructor caches its generated assembly, so a new
                    // instance per call stays cheap.
                    new XmlSerializer(typeof(T)).Serialize(streamWriter, objectToSave);
                }
                return new SerializeHelperReturnParameter(true);
            }
            catch (Exception e)
            {
                // Every exception becomes a failed result; nothing is thrown to the caller.
                return new SerializeHelperReturnParameter(false, e.Message, e);
            }
        }

        /// <summary>
        /// Serialize an object into a JSON file (default file name: typeof(T).Name + ".json")
        /// </summary>
        public SerializeHelperReturnParameter SaveObjectToJson<T>(T objectToSave, string path, string specificFilename = null)
        {
            try
            {
                if (specificFilename == null) specificFilename = typeof(T).Name + ".json";
                // Writes raw UTF-8 bytes with no byte order mark and replaces any existing file.
                File.WriteAllBytes(path + @"\" + specificFilename, JsonSerializer.Serialize(objectToSave));
                return new SerializeHelperReturnParameter(true);
            }
            catch (Exception e)
            {
                return new SerializeHelperReturnParameter(false, e.Message, e);
            }
        }

        /// <summary>
        /// Serialize an object into a binary file (default file name: typeof(T).Name + ".bin")
        /// </summary>
        public SerializeHelperReturnParameter SaveObjectToBinary<T>(T objectToSave, string path, string specificFilename = null, BinarySerializationMethod method = BinarySerializationMethod.BianryFormatter)
        {
            try
            {
                if (specificFilename == null) specificFilename = typeof(T).Name + ".bin";
                // File.Create truncates an existing file first, so a serializer that throws leaves
                // a partial file.
                using (FileStream fileStream = File.Create(path + @"\" + specificFilename))
                {
                    // An enum value outside these cases writes nothing and still reports success,
                    // with an empty file.
                    switch (method)
                    {
                        case BinarySerializationMethod.BianryFormatter:
                            new BinaryFormatter().Serialize(fileStream, objectToSave);
                            break;
                        case BinarySerializationMethod.Salar:
                            new BoisSerializer().Serialize(objectToSave, fileStream);
                            break;
                        case BinarySerializationMethod.SalarWithCompression:
                            // The data is LZ4-compressed, so only the matching LZ4 reader can read
                            // it back.
                            new BoisLz4Serializer().Pickle(objectToSave, fileStream);
                            break;
                    }
                }
                return new SerializeHelperReturnParameter(true);
            }
            catch (Exception e)
            {
                return new SerializeHelperReturnParameter(false, e.Message, e);
            }
        }
    }
}
