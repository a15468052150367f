/*
 * Reads the temporary certificate section as a block whose size comes from SmartCardFiles. When
 * the check on the bytes left in the stream fails, it records a warning with the section id, size
 * and positions and reads nothing.
 */
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class EF_Temporary_Cert : IEF
    {
        [XmlElement(DataType = "hexBinary")]
        public byte[] Temporary_Cert { get; set; }

        public override bool Read(ReadingContext context)
        {
            var sfi = SmartCardFiles.EF_Temporary_Cert;

            if (((context.Stream.Length - context.Stream.Position) <= sfi.Size))
            {
                context.WarningList.Add(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", sfi.Id, sfi.Size, context.Stream.Position, context.Stream.Length));
                return false;
            }

            Temporary_Cert = new byte[sfi.Size];

            context.Stream.Read(Temporary_Cert, 0, sfi.Size);

            return true;
        }
    }
}
