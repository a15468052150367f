/*
 * Advances a stream to the next data entry of a card file. Each entry starts with a five-byte
 * header: a big-endian file id, a flag byte and a big-endian length. Entries flagged 0x81 or 0x01
 * are skipped by their length. For any other flag, the id and length are returned with the stream
 * at the body, and null means the stream ended first.
 */
using System.IO;

namespace EvvaZa.Services
{
    public static class DDDStreamExtentions
    {
        const int headerSize = 5;
        public static SmartCardFileInfo FindNextEF(this System.IO.Stream inputStream)
        {
            while (inputStream.Position < inputStream.Length)
            {
                if (inputStream.Position + headerSize >= inputStream.Length)
                    throw new System.InvalidOperationException(string.Format("Размер раздела меньше размера заголовка. Позиция в файле: {0} [{1} bytes].", inputStream.Position, inputStream.Length));
                var fileType = (TachoCardFiles)inputStream.ReadBEUshort();

                var headerByte = inputStream.ReadByte();
                var isHeader = headerByte == 0x81 || headerByte == 0x01;
                var fileLength = inputStream.ReadBEUshort();
                if (isHeader)
                    inputStream.Position += fileLength;
                else
                {
                    var info = new SmartCardFileInfo();
                    info.Id = fileType;
                    info.Size = fileLength;
                    return info;
                }
            }
            return null;
        }
    }
}
