/*
 * Parses the one-byte card slots status. The fixed Size of 1 lets the base Read check that a byte
 * remains, and OnRead stores that byte as an int.
 */
using EvvaZa.Services.ASN;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class CardSlotsStatus : PartitionItem
    {
        [XmlAttribute]
        public int SlotsStatus { get; set; }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo { Name = "CardSlotsStatus", Size = 1 };
        public CardSlotsStatus() : base(ItemFileInfo) { }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            SlotsStatus = context.ReadByte();
            return true;
        }
    }
}
