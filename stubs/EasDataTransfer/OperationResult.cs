// Stand-in for the maker's DTO library (EasDataTransfer), which no package registry serves:
// only the members that Releaser and its libraries call.
using System;

namespace EasDataTransfer.DTO.Common
{
    /// <summary>
    /// The outcome of an operation: whether it succeeded, a short and a detailed message, and the
    /// exception that made it fail, if any.
    /// </summary>
    public class OperationResult
    {
        public OperationResult() : this(true, null)
        {
        }

        public OperationResult(string shortMessage) : this(true, shortMessage)
        {
        }

        public OperationResult(bool successful, string shortMessage) : this(successful, shortMessage, null, null)
        {
        }

        public OperationResult(Exception exception, bool successful) : this(successful, exception?.Message, exception?.ToString(), exception)
        {
        }

        public OperationResult(bool successful, string shortMessage, string detailedMessage, Exception exception)
        {
            Successful = successful;
            ShortMessage = shortMessage;
            DetailedMessage = detailedMessage;
            Exception = exception;
        }

        public bool Successful { get; set; }

        public string ShortMessage { get; set; }

        public string DetailedMessage { get; set; }

        public Exception Exception { get; set; }

        public override string ToString() => string.IsNullOrEmpty(DetailedMessage) ? ShortMessage : $"{ShortMessage}\n{DetailedMessage}";

        /// <summary>The result as the plain-text body of a notification mail.</summary>
        public string ToEmailMessage() => $"Result: {(Successful ? "successful" : "failed")}\n\n{ToString()}";
    }
}
