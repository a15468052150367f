using System;
using System.IO;

namespace EvvaZa.Services
{
    /// <summary>
    /// Writes a download file in the layout DDDReader reads: each section is the file id (2 bytes,
    /// big-endian), an appendix byte (0x00 data, 0x01 its signature), the length (2 bytes,
    /// big-endian) and the bytes. The sections reach the file only on Complete, so a writer
    /// disposed without it (a cancelled read) leaves the file without them.
    /// </summary>
    public class DDDWriter : IDisposable
    {
        private readonly string fileName;
        private readonly MemoryStream sections = new MemoryStream();

        public DDDWriter(string fileName)
        {
            this.fileName = fileName;
        }

        public void Write(SmartCardFileInfo file, byte[] data, bool addTags)
        {
            var id = (ushort)file.Id;
            sections.WriteByte((byte)(id >> 8));
            sections.WriteByte((byte)id);
            sections.WriteByte(addTags ? (byte)0x00 : (byte)0x01);
            sections.WriteByte((byte)(data.Length >> 8));
            sections.WriteByte((byte)data.Length);
            sections.Write(data, 0, data.Length);
        }

        public void Complete()
        {
            File.WriteAllBytes(fileName, sections.ToArray());
        }

        public void Dispose()
        {
            sections.Dispose();
        }
    }
}
