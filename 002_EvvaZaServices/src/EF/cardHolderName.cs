/*
 * Decodes one card session block: holder surname and first names, full card number, expiry date,
 * insertion time and odometer, slot number, and withdrawal time and odometer. VuCardIWRecord reads
 * it first, before previousVehicleInfo, and every field becomes an XML attribute.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class cardHolderName : PartitionItem
    {

        [XmlAttribute] 
        public string holderSurname
        {
            get; set;
        }
        [XmlAttribute] 
        public string holderFirstNames
        {
            get; set;
        }
        [XmlAttribute] 
        public string fullCardNumber
        {
            get; set;
        }
        [XmlAttribute] 
        public DateTime cardExpiryDate
        {
            get; set;
        }
        [XmlAttribute] 
        public DateTime cardInsertionTime
        {
            get; set;
        }
        [XmlAttribute] 
        public int vehicleOdometerValueAtInsertion
        {
            get; set;
        }
        [XmlAttribute] 
        public int cardSlotNumber
        {
            get; set;
        }
        [XmlAttribute] 
        public DateTime cardWithdrawalTime
        {
            get; set;
        }
        [XmlAttribute] 
        public int vehicleOdometerValueAtWithdrawal
        {
            get; set;
        }


        /// <summary>
        /// 0x6d = 109 bytes, matching 36 + 36 + 18 + 4 + 4 + 3 + 1 + 4 + 3 from the reads in
        /// OnRead.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "cardHolderName" ,
            Size = 0x6d               
        };
        public cardHolderName() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            holderSurname = context.ReadString(36);
            holderFirstNames = context.ReadString(36);
            fullCardNumber = context.ReadString(18);
            cardExpiryDate = context.ReadTimeReal();
            cardInsertionTime = context.ReadTimeReal();
            // Insertion data is read as a time then a 3-byte odometer, and withdrawal data repeats
            // that pattern after the one-byte slot number, so the slot sits between the two pairs.
            vehicleOdometerValueAtInsertion = context.ReadOdometer();
            cardSlotNumber = context.ReadByte();
            cardWithdrawalTime = context.ReadTimeReal();
            vehicleOdometerValueAtWithdrawal = context.ReadOdometer();

            return true;
        }
    }
}
