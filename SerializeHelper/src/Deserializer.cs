using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using EasDataTransfer.DTO.Common;
using SerializeHelper.Model;
using Utf8Json;
using Salar.Bois;
using Salar.Bois.LZ4;

namespace SerializeHelper
{
	/// <summary>
	/// Deserializer
	/// </summary>
	public class Deserializer
    {
		#region XML

		/// <summary>
		/// Open an XML file and deserialize the contents within into a specific object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="path"></param>
		/// <param name="specificFilename"></param>
		/// <param name="returnParameter"></param>
		/// <returns></returns>
		public T OpenFromXml<T>(string path, string specificFilename, out SerializeHelperReturnParameter returnParameter) where T : class
		{
			return OpenFromXml<T>(path, out returnParameter, null, specificFilename);
		}

		/// <summary>
		/// Open an XML file and deserialize the contents within into a specific object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="path"></param>
		/// <param name="returnParameter"></param>
		/// <param name="defaultValue"></param>
		/// <param name="specificFilename"></param>
		/// <param name="saveDefaultObject"></param>
		/// <param name="specificNode"></param>
		/// <returns></returns>
		public T OpenFromXml<T>(string path, out SerializeHelperReturnParameter returnParameter, T defaultValue = null, string specificFilename = null, bool saveDefaultObject = false, string specificNode = null) where T : class
		{
			//1.) if given specificFilename is null, use typeof(T).Name + ".xml" as filename (like before)
			try
			{
                T objectToRead = defaultValue;
                returnParameter = new SerializeHelperReturnParameter(false, "No valid XML (All codings were tested)");
                // The default name comes from the type: T = AppConfig reads path\AppConfig.xml.
                if (specificFilename == null) specificFilename = typeof(T).Name + ".xml";
                string filePath = path + @"\" + specificFilename;
                if (File.Exists(path + @"\" + specificFilename))
                {
                    //cycle through all encodings until valid xml-File
                    var localEncodings = _encodings.ToList();
                    try
                    {
                        //try to open file with right encoding first
                        var encodingTryFirst = DetectEncoding(filePath);
                        // The detected encoding moves to the front. Remove matches by Equals, so
                        // an encoding not in _encodings is still tried first and the local list
                        // grows by one.
                        localEncodings.Remove(encodingTryFirst);
                        localEncodings.Insert(0, encodingTryFirst);
                    }
                    catch
                    {
                        //Ignore
                    }

                    // Stops at the first encoding that parses. A later encoding is tried only
                    // after the previous one threw.
                    foreach (var encoding in localEncodings)
                    {
                        objectToRead = OpenFromXml<T>(path, out returnParameter, encoding, defaultValue, specificFilename, saveDefaultObject, specificNode);
                        if (returnParameter.Successful)
                        {
                            break;
                        }
                    }
                    // A successful parse that yields null, such as a missing specificNode with no
                    // default, is reported here as a failure.
                    if (objectToRead == null) returnParameter = new SerializeHelperReturnParameter(false, "No valid XML (All codings were tested)");
                    return objectToRead;
                }

                // A missing file counts as success with FileDoesNotExist set. The default is
                // written to disk only when saving was asked for and the default is not null.
                if (saveDefaultObject && defaultValue != null)
                    new Serializer().SaveObjectToXml<T>(defaultValue, path, specificFilename);
                returnParameter = new SerializeHelperReturnParameter(true) { FileDoesNotExist = true };
                return defaultValue;
			}
			catch (Exception e)
			{
				// Returns null here, not defaultValue.
				returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
				return null;
			}
		}

        /// <summary>
        /// Open an XML file and deserialize the contents within into a specific object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="returnParameter"></param>
        /// <param name="encoding"></param>
        /// <param name="defaultValue"></param>
        /// <param name="specificFilename"></param>
        /// <param name="saveDefaultObject"></param>
        /// <param name="specificNode"></param>
        /// <returns></returns>
        public T OpenFromXml<T>(string path, out SerializeHelperReturnParameter returnParameter, Encoding encoding, T defaultValue = null, string specificFilename = null, bool saveDefaultObject = false, string specificNode = null) where T : class
        {
            //1.) if given specificFilename is null, use typeof(T).Name + ".xml" as filename (like before)
            try
            {
                if (specificFilename == null) specificFilename = typeof(T).Name + ".xml";
                string filePath = path + @"\" + specificFilename;
                T objectToRead = defaultValue;
                
                // This constructor also looks for a byte-order mark, which overrides the encoding
                // passed in, while UsedEncoding still records the argument.
                using (var streamReader = new StreamReader(filePath, encoding))
                {
                    if (!string.IsNullOrWhiteSpace(specificNode))
                    {
                        var xDoc = new XmlDocument();
                        // No external DTD or entity is fetched while loading.
                        xDoc.XmlResolver = null;
                        xDoc.Load(streamReader);
                        // "//" matches the first element of that name anywhere in the document. If
                        // none exists, the default is returned with success.
                        var node = xDoc.SelectSingleNode("//" + specificNode);
                        if (node != null)
                        {
                            // The node's own name becomes the root, so an element named
                            // differently from T still deserializes.
                            var xSerializer = RootSerializer(typeof(T), specificNode);
                            objectToRead = (T)xSerializer.Deserialize(new XmlNodeReader(node));
                        }
                        streamReader.Close();
                        returnParameter = new SerializeHelperReturnParameter(true) { UsedEncoding = encoding };
                    }
                    else
                    {

                        var serializer = new XmlSerializer(typeof(T));
                        objectToRead = (T)serializer.Deserialize(streamReader);
                        streamReader.Close();
                        returnParameter = new SerializeHelperReturnParameter(true) { UsedEncoding = encoding };
                    }

                }

                return objectToRead;
            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                return null;
            }
        }
        #endregion

        #region JSON

        /// <summary>
        /// Open a JSON file and deserialize the contents within into a specific object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="specificFilename"></param>
        /// <param name="returnParameter"></param>
        /// <returns></returns>
        public T OpenFromJson<T>(string path, string specificFilename,out SerializeHelperReturnParameter returnParameter) 
        {
            return OpenFromJson<T>(path, out returnParameter, default, specificFilename);
        }


        /// <summary>
        /// Open a JSON file and deserialize the contents within into a specific object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="returnParameter"></param>
        /// <param name="defaultValue"></param>
        /// <param name="specificFilename"></param>
        /// <param name="saveDefaultObject"></param>
        /// <returns></returns>
        public T OpenFromJson<T>(string path,out SerializeHelperReturnParameter returnParameter, T defaultValue= default, string specificFilename = null, bool saveDefaultObject = false)
        {

            //1.) if given specificFilename is null, use typeof(T).Name + ".json" as filename (like before)
            try
            {
                if (specificFilename == null)
                {
                    specificFilename = typeof(T).Name + ".json";
                }

                string filePath = path + @"\" + specificFilename;
                if (File.Exists(path + @"\" + specificFilename))
                {
                    // Reads the whole file into memory, and Utf8Json parses the raw bytes as
                    // UTF-8.
                    Utf8Json.JsonReader reader = new Utf8Json.JsonReader(File.ReadAllBytes(filePath));
                    T value = JsonSerializer.Deserialize<T>(ref reader);
                    returnParameter = new SerializeHelperReturnParameter(true);
                    
                    return value;
                }
                
                if (saveDefaultObject && defaultValue != null)
                {
                    new Serializer().SaveObjectToJson<T>(defaultValue, path, specificFilename);
                }
                returnParameter = new SerializeHelperReturnParameter(true) { FileDoesNotExist = true };
                return defaultValue;
            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                // On an exception the result is default(T), not defaultValue.
                return default;
            }
        }





        /// <summary>
        /// Deserializes a specfied String Extract into an readable XML object
        /// </summary>
        /// <param name="xmlString"></param>
        /// <param name="returnParameter"></param>
        /// <param name="defaultValue"></param>
        /// <param name="specificNode"></param>
        /// <returns></returns>
        public T OpenFromXmlString<T>(string xmlString, out SerializeHelperReturnParameter returnParameter, T defaultValue = default, string specificNode = null)
        {
            // Null or whitespace input is a failure without an exception and returns defaultValue.
            if (string.IsNullOrWhiteSpace(xmlString))
            {
                returnParameter = new SerializeHelperReturnParameter(false);
                return defaultValue;
            }
            try
            {
                T objectToRead = defaultValue;
                using (TextReader streamReader = new StringReader(xmlString))
                {
                    if (!string.IsNullOrWhiteSpace(specificNode))
                    {
                        var xDoc = new XmlDocument();
                        xDoc.XmlResolver = null;
                        xDoc.Load(streamReader);
                        var node = xDoc.SelectSingleNode("//" + specificNode);
                        if (node != null)
                        {
                            var xSerializer = RootSerializer(typeof(T), specificNode);
                            objectToRead = (T)xSerializer.Deserialize(new XmlNodeReader(node));
                        }
                        streamReader.Close();
                    }
                    else
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        objectToRead = (T)serializer.Deserialize(streamReader);
                        streamReader.Close();
                    }
                }

                returnParameter = new SerializeHelperReturnParameter(true);
                return objectToRead;
            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                return defaultValue;
            }
        }

        /// <summary>
        /// Deserializes a specfied JSON string into an readable object
        /// </summary>
        /// <param name="jsonString"></param>
        /// <param name="returnParameter"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public T OpenFromJsonString<T>(string jsonString, out SerializeHelperReturnParameter returnParameter, T defaultValue = default)
        {
            if (string.IsNullOrWhiteSpace(jsonString))
            {
                returnParameter = new SerializeHelperReturnParameter(false);
                return defaultValue;
            }

            try
            {
                T objectToRead = JsonSerializer.Deserialize<T>(jsonString);

                returnParameter = new SerializeHelperReturnParameter(true);
                return objectToRead;
            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                return defaultValue;
            }

        }
        #endregion

        #region ByteArray

        /// <summary>
        /// Deserializes a specfied byte-array into an readable XML object
        /// </summary>
        /// <param name="xmlByteArray"></param>
        /// <param name="returnParameter"></param>
        /// <param name="defaultValue"></param>
        /// <param name="specificNode"></param>
        /// <returns></returns>
        public T OpenFromXmlByteArray<T>(byte[] xmlByteArray, out SerializeHelperReturnParameter returnParameter, T defaultValue = default, string specificNode = null)
        {
            if (xmlByteArray == null || xmlByteArray.Length == 0)
            {
                returnParameter = new SerializeHelperReturnParameter(false) { Error = "Object was null or has no bytes in it." };
                return defaultValue;
            }
            
            try
            {
                T objectToRead = defaultValue;
                returnParameter = new SerializeHelperReturnParameter(false, "No valid XML (All codings were tested)");
                //cycle through all encodings until valid xml-File
                var localEncodings = _encodings.ToList();

                try
                {
                    //try to open file with right encoding first
                    var encodingTryFirst = DetectEncoding(xmlByteArray);
                    localEncodings.Remove(encodingTryFirst);
                    // The detected encoding is tried first, even when it is not in _encodings.
                    localEncodings.Insert(0, encodingTryFirst);
                }
                catch
                {
                    //Ignore
                }

                foreach (var encoding in localEncodings)
                {
                    objectToRead = OpenFromXmlByteArray<T>(xmlByteArray, out returnParameter, encoding, defaultValue, specificNode);
                    if (returnParameter.Successful)
                    {
                        break;
                    }
                }

                // Keeps the exception from the last attempt. For a value-type T this check is
                // never true, so the last attempt's result stands.
                if (objectToRead == null)
                    returnParameter = new SerializeHelperReturnParameter(false, "No valid XML (All codings were tested)")
                    { Exception = returnParameter.Exception };
          
                return objectToRead;
            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                return defaultValue;
            }
        }


        /// <summary>
        /// Deserializes a specfied byte-array into an readable XML object
        /// </summary>
        /// <param name="xmlByteArray"></param>
        /// <param name="returnParameter"></param>
        /// <param name="encoding"></param>
        /// <param name="defaultValue"></param>
        /// <param name="specificNode"></param>
        /// <returns></returns>
        public T OpenFromXmlByteArray<T>(byte[] xmlByteArray, out SerializeHelperReturnParameter returnParameter, Encoding encoding, T defaultValue = default, string specificNode = null)
        {
            if (xmlByteArray == null || xmlByteArray.Length == 0)
            {
                returnParameter = new SerializeHelperReturnParameter(false) { Error = "Object was null or has no bytes in it." };
                return defaultValue;
            }

            try
            {
                T objectToRead = defaultValue;
                returnParameter = new SerializeHelperReturnParameter(false, "No valid XML (All codings were tested)");

                // The true argument lets a byte-order mark override the given encoding. Disposing
                // the reader also disposes the MemoryStream.
                using (var streamReader = new StreamReader(new MemoryStream(xmlByteArray), encoding, true))
                {
                    if (!string.IsNullOrWhiteSpace(specificNode))
                    {
                        var xDoc = new XmlDocument();
                        xDoc.XmlResolver = null;
                        xDoc.Load(streamReader);
                        var node = xDoc.SelectSingleNode("//" + specificNode);
                        if (node != null)
                        {
                            var xSerializer = RootSerializer(typeof(T), specificNode);
                            objectToRead = (T)xSerializer.Deserialize(new XmlNodeReader(node));
                        }
                        streamReader.Close();
                        returnParameter = new SerializeHelperReturnParameter(true)
                        { UsedEncoding = encoding };
                    }
                    else
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        objectToRead = (T)serializer.Deserialize(streamReader);
                        streamReader.Close();
                        returnParameter = new SerializeHelperReturnParameter(true)
                        { UsedEncoding = encoding };
                    }

                }

                return objectToRead;
            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                return defaultValue;
            }
        }

        #endregion

        #region Binary

        /// <summary>
        /// Deserializes a specified byte-array into an readable object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="returnParameter"></param>
        /// <param name="defaultValue"></param>
        /// <param name="specificFilename"></param>
        /// <param name="saveDefaultObject"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public T OpenFromBinary<T>(string path,out SerializeHelperReturnParameter returnParameter, T defaultValue = default, string specificFilename = null, bool saveDefaultObject = false,BinarySerializationMethod method = BinarySerializationMethod.BianryFormatter ) 
        {
            //1.) if given specificFilename is null, use typeof(T).Name + ".bin" as filename (like before)
            
            try
            {
                // This preset success is what the three deserializer branches return with; only
                // the default branch replaces it.
                returnParameter = new SerializeHelperReturnParameter(true);
                if (specificFilename == null)
                {
                    specificFilename = typeof(T).Name + ".bin";
                }

                string filePath = path + @"\" + specificFilename;
                if (File.Exists(path + @"\" + specificFilename))
                {

                    using(FileStream fileStream = File.Open(filePath, FileMode.Open,FileAccess.Read,FileShare.Read))
                    {
                        
                        // Must match the method that wrote the file, since no format detection is
                        // done.
                        switch (method)
                        {
                            case BinarySerializationMethod.BianryFormatter:
                                {
                                    BinaryFormatter deserializator = new BinaryFormatter { Binder = new ExpectedTypesBinder(typeof(T)) };
                                    return (T)deserializator.Deserialize(fileStream);
                                }
                            case BinarySerializationMethod.Salar:
                                {
                                    BoisSerializer deserializator = new BoisSerializer();
                                    return deserializator.Deserialize<T>(fileStream);
                                }
                            case BinarySerializationMethod.SalarWithCompression:
                                {
                                    BoisLz4Serializer deserializator = new BoisLz4Serializer();
                                    return deserializator.Unpickle<T>(fileStream);
                                }
                            default:
                                returnParameter = new SerializeHelperReturnParameter(false, "Unknown serialization method");
                                return defaultValue;
                        }

                    }

                  
                }

                // Equals(default(T)) skips a default equal to the type's default: for T = int, a
                // default of 0 is never saved.
                if (saveDefaultObject && defaultValue != null && !defaultValue.Equals(default(T)))
                {
                    new Serializer().SaveObjectToBinary<T>(defaultValue, path, specificFilename, method);
                }
                returnParameter = new SerializeHelperReturnParameter(true) { FileDoesNotExist = true };
                return defaultValue;
            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                // On an exception the result is default(T), not defaultValue.
                return default;
            }
        }

        /// <summary>
        /// Deserializes a specified byte-array into an readable object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="returnParameter"></param>
        /// <param name="defaultValue"></param>
        /// <param name="byteArray"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public T OpenFromByteArray<T>(byte[] byteArray,out SerializeHelperReturnParameter returnParameter, T defaultValue = default, BinarySerializationMethod method = BinarySerializationMethod.BianryFormatter) 
        {
            try
            {
                returnParameter = new SerializeHelperReturnParameter(true);
              
                // A null byteArray throws in Write and ends in the catch with default(T), not
                // defaultValue.
                using (var objectStream = new MemoryStream())
                {
                    //Write ByteArray to field-Object
                    objectStream.Write(byteArray, 0, byteArray.Length);
                    //Seek
                    objectStream.Seek(0, SeekOrigin.Begin);

                    switch (method)
                    {
                        case BinarySerializationMethod.BianryFormatter:
                            {
                                BinaryFormatter deserializator = new BinaryFormatter { Binder = new ExpectedTypesBinder(typeof(T)) };
                                return (T)deserializator.Deserialize(objectStream);
                            }
                        case BinarySerializationMethod.Salar:
                            {
                                BoisSerializer deserializator = new BoisSerializer();
                                return deserializator.Deserialize<T>(objectStream);
                            }
                        case BinarySerializationMethod.SalarWithCompression:
                            {
                                BoisLz4Serializer deserializator = new BoisLz4Serializer();
                                return deserializator.Unpickle<T>(objectStream);
                            }
                        default:
                            returnParameter = new SerializeHelperReturnParameter(false, "Unknown serialization method");
                            return defaultValue;
                    }
                }

            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                return default;
            }
        }


        #endregion
        #region Encoding


        /// <summary>
        /// Overrides an existing file with the same encoding to Unicode (UTF-16) (Please be advised, this changes the XML-Declaration; Should not be issue for .NET but for other applications)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="backupFile"></param>
        /// <returns></returns>
        public OperationResult OverrideEncoding(string filePath, bool backupFile = false)
        {
            return OverrideEncoding(filePath, Encoding.Unicode, backupFile);
        }

        /// <summary>
        /// Overrides an existing file with the same encoding to a specified target encoding (Please be advised, this changes the XML-Declaration; Should not be issue for .NET but for other applications)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="targetEncoding"></param>
        /// <param name="backupFile"></param>
        public OperationResult OverrideEncoding(string filePath, Encoding targetEncoding, bool backupFile = false)
        {
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists || fileInfo.DirectoryName == null)
                return new OperationResult(new FileNotFoundException(), false);
            // The backup name keeps the extension: C:\data\cfg.xml becomes C:\data\cfg.backup.xml.
            // If that backup already exists, File.Move fails before anything has changed.
            var withoutExtension = System.IO.Path.GetFileNameWithoutExtension(filePath);
            string newFilename = System.IO.Path.Combine($"{withoutExtension}.backup{fileInfo.Extension}");
            newFilename = System.IO.Path.Combine(fileInfo.DirectoryName, newFilename);
            try
            {
                // The original is moved first, so the read below works from the backup and the
                // write creates the file fresh.
                File.Move(filePath, newFilename);
                var contents = File.ReadAllText(newFilename, DetectEncoding(newFilename));
                // The text is written as read, including any XML declaration, so only the byte
                // encoding changes. A null target falls back to UTF-16.
                File.WriteAllText(filePath, contents, targetEncoding ?? Encoding.Unicode);
                if (!backupFile)
                    File.Delete(newFilename);
                return new OperationResult();
            }
            catch (Exception ex)
            {
                // The backup is moved back only when nothing exists at the original path. A file
                // already created by WriteAllText is kept, and the backup stays beside it.
                if (!File.Exists(filePath) && File.Exists(newFilename))
                    File.Move(newFilename, filePath);
                return new OperationResult(ex, false);
            }
        }

        /// <summary>
        /// Detect Encoding of a specified File (Recommended to specify encoding in XMl-Declaration)
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public Encoding DetectEncoding(string filename)
        {
            try
            {
                // Any failure, including an unknown encoding name in the declaration, returns
                // Encoding.Default.
                using (var reader = new StreamReader(filename, System.Text.Encoding.Default, true))
                {
                    return DetectEncodingFromStream(reader);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return System.Text.Encoding.Default;
            }
        }

        /// <summary>
        /// Detect Encoding of a specified byte-Array (Recommended to specify encoding in XMl-Declaration)
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public Encoding DetectEncoding(byte[] bytes)
        {
            try
            {
                using (var reader = new StreamReader(new MemoryStream(bytes), System.Text.Encoding.Default, true))
                {
                    return DetectEncodingFromStream(reader);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return System.Text.Encoding.Default;
            }
        }

        /// <summary>
        /// Detect Encoding of a specified StreamReader (Recommended to specify encoding in XMl-Declaration)
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private Encoding DetectEncodingFromStream(StreamReader reader)
        {
            // Read the BOM
            reader.Peek();

            // CurrentEncoding reflects a byte-order mark only after the first read, which the Peek
            // above triggers.
            var reported = reader.CurrentEncoding;

            // Still holding the fallback means no byte-order mark was found, so the XML
            // declaration is consulted.
            if (Equals(reported, System.Text.Encoding.Default)) // is reported encoding = encoding if none specified in xml?
            {
                // Read the XML
                var xset = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment
                };
                // Fragment conformance lets text without a single root element be read. The whole
                // remaining text is loaded into memory.
                var xr = XmlReader.Create(new StringReader(reader.ReadToEnd()), xset);
                xr.Read();
                // Null when the first node has no encoding attribute, in which case the fallback
                // stays. An unknown name makes GetEncoding throw.
                var encoding = xr.GetAttribute("encoding");
                if (encoding != null)
                    reported = System.Text.Encoding.GetEncoding(encoding);
            }
            return reported;
        }

        #endregion


        #region XML Generic

        /// <summary>
        /// Maps the root's child elements onto T's properties by name instead of deserializing T as
        /// a whole; see OpenObjectFromXmlStreamGeneric.
        /// </summary>
        public static T OpenObjectFromXmlGeneric<T>(string path,out SerializeHelperReturnParameter returnParameter, GenericDeserializeOptions options = null,T defaultValue = default) where T : new()
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                returnParameter = new SerializeHelperReturnParameter(false, new FileNotFoundException().Message);
                return defaultValue;
            }
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var obj = OpenObjectFromXmlStreamGeneric<T>(fs,out returnParameter, options, defaultValue);
                return obj;
            }
        }

        public static T OpenObjectFromXmlStringGeneric<T>(string xmlString, out SerializeHelperReturnParameter returnParameter, GenericDeserializeOptions options = null, T defaultValue = default) where T : new()
        {
            if (string.IsNullOrWhiteSpace(xmlString))
            {
                returnParameter = new SerializeHelperReturnParameter(false, new Exception("Ungültiger String").Message);
                return defaultValue;
            }
            Stream stream = GenerateStreamFromString(xmlString);
            return OpenObjectFromXmlStreamGeneric<T>(stream, out returnParameter, options, defaultValue);
        }

        public static T OpenObjectFromXmlStreamGeneric<T>(Stream stream ,out SerializeHelperReturnParameter returnParameter, GenericDeserializeOptions options = null, T defaultValue = default) where T : new()
        {
            // Length requires a seekable stream, and a non-seekable one throws here, outside any
            // catch.
            if (stream == null || stream.Length == 0)
            {
                returnParameter = new SerializeHelperReturnParameter(false, new Exception("Ungültiger Stream").Message);
                return defaultValue;
            }
            // Rewinds because the caller may already have read or written the stream.
            stream.Position = 0;
            options = options ?? new GenericDeserializeOptions();
            var result = new T();
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;
            // Public and non-public instance properties both take part.
            var props = typeof(T).GetProperties(bindingFlags);
            try
            {
                XDocument doc = XDocument.Load(stream);
                // Only direct children of the root are matched. Deeper elements are reached
                // through the nested XmlSerializer below.
                var matchingProps =
                    doc.Descendants().Where(x => x.Parent == doc.Root).ToList();
                foreach (XElement matchingProp in matchingProps)
                {
                    foreach (PropertyInfo propertyInfo in props)
                    {
                        // Mapping keys are property names and values are element names, compared
                        // without case. Without a usable mapped name, the property's own name is
                        // used.
                        var propmapping = options.PropertyMappings.FirstOrDefault(x =>
                            x.Key.ToLower() == propertyInfo.Name.ToLower());
                        var propName = !string.IsNullOrWhiteSpace(propmapping.Value)
                            ? propmapping.Value
                            : propertyInfo.Name;
                        if (matchingProp.Name.LocalName.ToLower() == propName.ToLower())
                        {
                            try
                            {
                                // Elements with children go through XmlSerializer with their own
                                // name as root. Leaf text goes through the property type's
                                // TypeConverter.
                                if (matchingProp.HasElements)
                                {                                     
                                    var serializer = RootSerializer(propertyInfo.PropertyType, matchingProp.Name.LocalName);
                                    using (TextReader streamReader = new StringReader(matchingProp.ToString()))
                                    {
                                        var sProp = serializer.Deserialize(streamReader);
                                        propertyInfo.SetValue(result, sProp);
                                    }


                                }
                                else
                                {
                                    // ConvertFrom uses the current culture, so "1.5" for a double
                                    // depends on the decimal separator. For example,
                                    // <Count>5</Count> sets an int Count to 5.
                                    TypeConverter converter = TypeDescriptor.GetConverter(propertyInfo.PropertyType);
                                    var sProp = converter.ConvertFrom(matchingProp.Value);
                                    propertyInfo.SetValue(result, sProp);
                                }
                            }
                            catch (Exception )
                            {
                                //Ignore Exception
                            }
                            // One element sets at most one property. A failed conversion leaves
                            // the property as the constructor set it, and a repeated element name
                            // overwrites the earlier value.
                            break;
                        }


                    }
                }
                returnParameter = new SerializeHelperReturnParameter(true);
                return result;

            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                return defaultValue;
            }
        }

        public static List<T> OpenListFromXmlGeneric<T>(string path, out SerializeHelperReturnParameter returnParameter, GenericDeserializeOptions options = null, List<T>defaultValue = default) where T : new()
        {
            if (!File.Exists(path))
            {
                returnParameter = new SerializeHelperReturnParameter(false, new FileNotFoundException().ToString());
                return defaultValue;
            }

            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var list = OpenListFromXmlStreamGeneric<T>(fs, out returnParameter,options, defaultValue);
                return list;
            }
              
        }

        public static List<T> OpenListFromXmlStringGeneric<T>(string xmlString, out SerializeHelperReturnParameter returnParameter, GenericDeserializeOptions options = null, List<T> defaultValue = default) where T : new()
        {
            if (string.IsNullOrWhiteSpace(xmlString))
            {
                returnParameter = new SerializeHelperReturnParameter(false, new Exception("Ungültiger String").Message);
                return defaultValue;
            }
            Stream stream = GenerateStreamFromString(xmlString);
            return OpenListFromXmlStreamGeneric<T>(stream, out returnParameter, options, defaultValue);
        }


        /// <summary>
        /// Each child of the root is one item:
        /// &lt;Items&gt;&lt;Item&gt;&lt;Name&gt;a&lt;/Name&gt;&lt;/Item&gt;&lt;Item/&gt;&lt;/Items&gt;
        /// yields two.
        /// </summary>
        public static List<T> OpenListFromXmlStreamGeneric<T>(Stream stream, out SerializeHelperReturnParameter returnParameter, GenericDeserializeOptions options = null, List<T> defaultValue = default) where T : new()
        {
            if (stream == null || stream.Length == 0)
            {
                returnParameter = new SerializeHelperReturnParameter(false, new Exception("Ungültiger Stream").Message);
                return defaultValue;
            }
            stream.Position = 0;
            var list = new List<T>();
            try
            {              
                XDocument doc = XDocument.Load(stream);
                var matchingProps =
                    doc.Descendants().Where(x => x.Parent == doc.Root).ToList();
                foreach (XElement matchingProp in matchingProps)
                {
                    try
                    {
                        var objString = matchingProp.ToString();
                        Stream itemStream = GenerateStreamFromString(objString);
                       
                        // Each item is reloaded as its own document. The call handles its own
                        // errors, so a failing item is added as default(T) and its returnParameter
                        // is overwritten below.
                        T item = OpenObjectFromXmlStreamGeneric<T>(itemStream, out returnParameter, options);
                        list.Add(item);
                    }
                    catch (Exception )
                    {
                        //Ignore Exception
                    }
                    


                }
                // Reports success even if every item failed.
                returnParameter = new SerializeHelperReturnParameter(true);
                return list;
            }
            catch (Exception e)
            {
                returnParameter = new SerializeHelperReturnParameter(false, e.Message, e);
                return defaultValue;
            }
        }

        #endregion


        #region StringHelper

        // XmlSerializer builds a new assembly for each instance made with an XmlRootAttribute: one per type and root is kept.
        private static readonly ConcurrentDictionary<(Type, string), XmlSerializer> _rootSerializers = new ConcurrentDictionary<(Type, string), XmlSerializer>();

        /// <summary>
        /// Keyed on both type and root name, so the same type read from &lt;A&gt; and from
        /// &lt;B&gt; gets two serializers.
        /// </summary>
        private static XmlSerializer RootSerializer(Type type, string root)
        {
            return _rootSerializers.GetOrAdd((type, root), key => new XmlSerializer(key.Item1, new XmlRootAttribute(key.Item2)));
        }

        private static Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            // The writer is not disposed because that would close the stream it wrote to.
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
        #endregion



        /// <summary>
        /// Fallback order for the XML readers. Each call copies the list and moves the detected
        /// encoding to the front, so this field is never reordered.
        /// </summary>
        private readonly List<Encoding> _encodings = new List<Encoding>
        {
            Encoding.Unicode,
            Encoding.UTF8,
            Encoding.ASCII,
            Encoding.Default,
            Encoding.UTF32,
            Encoding.UTF7,
            Encoding.BigEndianUnicode
        };
    }
}
