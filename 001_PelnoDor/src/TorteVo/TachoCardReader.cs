using System;
using System.ComponentModel.Composition;
using System.IO;
using TorteVo.PCSC;

namespace TorteVo
{
    /// <summary>
    /// A tachograph card in a PC/SC reader, driven with the card's ISO 7816-4 command set.
    /// </summary>
    [Export]
    public class TachoCardReader : CardReader
    {
        /// <summary>
        /// AID of the tachograph application: FF 'TACHO'.
        /// </summary>
        private static readonly byte[] TachographAid = { 0xFF, 0x54, 0x41, 0x43, 0x48, 0x4F };

        /// <summary>
        /// Bytes read by one READ BINARY; the answer and its status word fit Transmit's buffer.
        /// </summary>
        private const int ReadChunkSize = 200;

        [ImportingConstructor]
        public TachoCardReader(SCardContext context) : base(context)
        {
        }

        public void Connect(string readerName)
        {
            Connect(readerName, SCardShareMode.Shared, SCardProtocol.T0T1);
        }

        /// <summary>
        /// VERIFY: checks the card holder's PIN.
        /// </summary>
        public void Verify(string pin)
        {
            var pinBytes = System.Text.Encoding.ASCII.GetBytes(pin);
            var response = Transmit(new ApduRequest(0x00, 0x20, 0x00, 0x00, pinBytes), 0);
            if (response.SW1 == 0x63 && (response.SW2 & 0xF0) == 0xC0)
                throw new TachoCardReaderException(string.Format("Неверный PIN код. Осталось попыток: {0}.", response.SW2 & 0x0F), response);
            Check(response);
        }

        public void SelectTachographApp()
        {
            Check(Transmit(new ApduRequest(0x00, 0xA4, 0x04, 0x0C, TachographAid), 0));
        }

        /// <summary>
        /// Selects the file and reads it whole with READ BINARY in chunks.
        /// </summary>
        public byte[] ReadFile(EvvaZa.Services.SmartCardFileInfo file, int recordNumber)
        {
            SelectFile(file);
            using (var data = new MemoryStream())
            {
                while (data.Length < file.Size)
                {
                    var offset = (int)data.Length;
                    var length = Math.Min(ReadChunkSize, file.Size - offset);
                    var response = Check(Transmit(new ApduRequest(0x00, 0xB0, (byte)(offset >> 8), (byte)offset, null, length), length));
                    if (response.Data.Length == 0)
                        throw new TachoCardReaderException("Карта не вернула данные файла " + file.Name + ".", response);
                    data.Write(response.Data, 0, response.Data.Length);
                }
                return data.ToArray();
            }
        }

        /// <summary>
        /// The card's signature of the file: PERFORM HASH OF FILE, then PSO: COMPUTE DIGITAL
        /// SIGNATURE.
        /// </summary>
        public byte[] ReadFileSign(EvvaZa.Services.SmartCardFileInfo file)
        {
            SelectFile(file);
            Check(Transmit(new ApduRequest(0x80, 0x2A, 0x90, 0x00), 0));
            return Check(Transmit(new ApduRequest(0x00, 0x2A, 0x9E, 0x9A, null, 128), 128)).Data;
        }

        /// <summary>
        /// Selects the file and writes the data from its start with UPDATE BINARY.
        /// </summary>
        public void UpdateFile(EvvaZa.Services.SmartCardFileInfo file, byte[] data, int recordNumber)
        {
            SelectFile(file);
            Check(Transmit(new ApduRequest(0x00, 0xD6, 0x00, 0x00, data), 0));
        }

        private void SelectFile(EvvaZa.Services.SmartCardFileInfo file)
        {
            var id = (ushort)file.Id;
            Check(Transmit(new ApduRequest(0x00, 0xA4, 0x02, 0x0C, new[] { (byte)(id >> 8), (byte)id }), 0));
        }

        private static ApduResponse Check(ApduResponse response)
        {
            if (response.StatusWord != 0x9000)
                throw new TachoCardReaderException(string.Format("Ошибка выполнения команды карты: {0:X4}.", response.StatusWord), response);
            return response;
        }
    }
}
