namespace TorteVo
{
    /// <summary>
    /// The exception that occured in work with tacho card.
    /// </summary>
    public class TachoCardReaderException : PCSC.CardReaderException 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TachoCardReaderException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public TachoCardReaderException(string message) : this(message, null) 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TachoCardReaderException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="response"><see cref="PCSC.ApduResponse"/> from card.</param>
        public TachoCardReaderException(string message, PCSC.ApduResponse response) : base(message) 
        {
            // The message-only constructor chains here with null, so ApduResponse is null when no
            // card response was available. RetCode is never set by this class and keeps its
            // default.
            ApduResponse = response;
        }

        /// <summary>
        /// <see cref="PCSC.ApduResponse"/> from card.
        /// </summary>
        public PCSC.ApduResponse ApduResponse { get; set; }
    }
}
