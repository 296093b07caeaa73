namespace FileManagementHelper.Model
{
    using System;

    /// <summary>
    /// The outcome of a copy, compress or decompress job: success, a message and the exception that made it fail.
    /// </summary>
    public class OperationResult
    {
        public OperationResult() : this(true, null)
        {
        }

        public OperationResult(bool successful, string message)
        {
            Successful = successful;
            Message = message;
        }

        public OperationResult(Exception exception) : this(null, exception)
        {
        }

        /// <summary>
        /// Successful when neither an error message nor an exception is given.
        /// </summary>
        public OperationResult(string errorMessage, Exception exception) : this(errorMessage == null && exception == null, errorMessage ?? exception?.Message)
        {
            Exception = exception;
        }

        public bool Successful { get; }

        public string Message { get; }

        public Exception Exception { get; }
    }
}
