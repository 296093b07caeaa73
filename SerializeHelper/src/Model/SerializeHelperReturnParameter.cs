using System;
using System.Text;

namespace SerializeHelper.Model
{
    /// <summary>
    /// The outcome of a serializer or deserializer call.
    /// </summary>
    public class SerializeHelperReturnParameter
    {
        public SerializeHelperReturnParameter(bool successful, string error = null, Exception exception = null)
        {
            Successful = successful;
            Error = error;
            Exception = exception;
        }

        public bool Successful { get; set; }

        public string Error { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// The encoding an XML file or byte array was read with.
        /// </summary>
        public Encoding UsedEncoding { get; set; }

        /// <summary>
        /// The file to read was missing, so the default value was returned.
        /// </summary>
        public bool FileDoesNotExist { get; set; }
    }
}
