/*
 * Reads the chip's serial number and manufacturing references as raw bytes, which XmlSerializer
 * writes as hex text.
 */
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Chip identification data: serial number 4 and manufacturing references 4.
    /// </summary>
    public class EF_IC : PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_IC,
            Name = "EF_IC",
            Size = 8
        };

        public EF_IC() : base(ItemFileInfo)
        {
        }

        [XmlAttribute(DataType = "hexBinary")]
        public byte[] IcSerialNumber { get; set; }
        [XmlAttribute(DataType = "hexBinary")]
        public byte[] IcManufacturingReferences { get; set; }

        /// <summary>
        /// Eight bytes in file order, 4 then 4, matching Size; the bytes are kept exactly as read,
        /// with no conversion to numbers.
        /// </summary>
        public override bool OnRead(PartitionItemReadingContext context)
        {
            IcSerialNumber = context.ReadBytes(4);
            IcManufacturingReferences = context.ReadBytes(4);
            return true;
        }
    }
}
