using System;

namespace TorteVo.PCSC
{
    /// <summary>
    /// A response APDU: the data followed by the status word SW1 SW2.
    /// </summary>
    public class ApduResponse
    {
        public ApduResponse(byte[] buffer, int length)
        {
            if (length < 2)
                throw new CardReaderException("Неверный ответ карты.");
            Data = new byte[length - 2];
            Array.Copy(buffer, Data, length - 2);
            SW1 = buffer[length - 2];
            SW2 = buffer[length - 1];
        }

        public byte[] Data { get; private set; }
        public byte SW1 { get; private set; }
        public byte SW2 { get; private set; }

        public int StatusWord
        {
            get { return (SW1 << 8) | SW2; }
        }
    }
}
