/*
 * Reads the key identifiers file as one 16-byte block, written to XML as a hex element.
 */
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class EF_Key_Identificators : PartitionItem
    {
        public EF_Key_Identificators() : base(ItemFileInfo)
        {
        }

        [XmlElement(DataType = "hexBinary")]
        public byte[] KeyIdentificators { get; set; }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_Key_Identificators,
            Name = "EF_Key_Identificators",
            Size = 16
        };

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Reads fileInfo.Size bytes in one block, without splitting them into fields.
            KeyIdentificators = context.ReadBytes(fileInfo.Size);
            return true;
        }
    }
}
