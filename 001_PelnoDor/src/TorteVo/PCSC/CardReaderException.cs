using System;

namespace TorteVo.PCSC
{
    /// <summary>
    /// The exception that is thrown when a smart card reader error has occurred.
    /// </summary>
    public class CardReaderException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardReaderException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CardReaderException(string message) : base(message, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CardReaderException"/> class with a specified error message and return code.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="retCode">Return code <see cref="SCardReturnCodes"/></param>
        public CardReaderException(string message, SCardReturnCodes retCode) : base(message)
        {
            // Only this constructor sets RetCode; the message-only one leaves it at the enum's
            // default, so callers that branch on RetCode (as GetReaders does) see a real code only
            // from this path.
            RetCode = retCode;
        }

        /// <summary>
        /// Return code <see cref="SCardReturnCodes"/>
        /// </summary>
        public SCardReturnCodes RetCode { get; set; }        
    }
}
