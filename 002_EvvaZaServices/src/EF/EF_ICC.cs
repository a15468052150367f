/*
 * Reads the card identification file field by field: the clock stop, the parts of the extended
 * serial number, the approval number, the personaliser, and the embedder and IC identifiers.
 * Numbers become int attributes and the raw identifiers become hex attributes.
 */
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Card identification data: 1 + 8 + 8 + 1 + 5 + 2 = 25 bytes.
    /// </summary>
    public class EF_ICC : PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_ICC,
            Name = "EF_ICC",
            Size = 25
        };

        public EF_ICC() : base(ItemFileInfo)
        {
        }

        [XmlAttribute]
        public int ClockStop { get; set; }
        [XmlAttribute]
        public int SerialNumber { get; set; }
        [XmlAttribute]
        public int MonthYear { get; set; }
        [XmlAttribute]
        public int Type { get; set; }
        [XmlAttribute]
        public int ManufacturerCode { get; set; }
        [XmlAttribute]
        public string CardApprovalNumber { get; set; }
        [XmlAttribute]
        public int CardPersonaliserID { get; set; }
        [XmlAttribute(DataType = "hexBinary")]
        public byte[] EmbedderIcAssemblerId { get; set; }
        [XmlAttribute(DataType = "hexBinary")]
        public byte[] IcIdentifier { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Byte counts in read order are 1, 4, 2, 1, 1, 8, 1, 5 and 2, totalling the 25 of
            // Size; every later field depends on each read consuming exactly its width.
            ClockStop = context.ReadByte();
            // cardExtendedSerialNumber: serial 4, month-year BCD 2, type 1, manufacturer 1.
            SerialNumber = context.Converter.GetInteger(context.Stream);
            // Month and year are two BCD bytes, decoded by ReadBCD into one int rather than read
            // as a binary number.
            MonthYear = context.ReadBCD(2);
            Type = context.ReadByte();
            ManufacturerCode = context.ReadByte();
            CardApprovalNumber = context.ReadString(8);
            CardPersonaliserID = context.ReadByte();
            EmbedderIcAssemblerId = context.ReadBytes(5);
            IcIdentifier = context.ReadBytes(2);
            // Returns true once all 25 bytes have been consumed; any read that throws ends the
            // method before this point.
            return true;
        }
    }
}
