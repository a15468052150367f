/*
 * Decodes the previous-vehicle block that follows cardHolderName inside VuCardIWRecord: a
 * registration nation byte, a 14-character registration number, the withdrawal time and a
 * manual-input flag byte, all written as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class previousVehicleInfo : PartitionItem
    {
        [XmlAttribute] 
        public int vehicleRegistrationNation
        {
            get; set;
        }
        [XmlAttribute] 
        public string vehicleRegistrationNumber
        {
            get; set;
        }
        [XmlAttribute] 
        public DateTime cardWithdrawalTime
        {
            get; set;
        }
        [XmlAttribute] 
        public int manualInputFlag
        {
            get; set;
        }


        /// <summary>
        /// 0x14 = 20 bytes, matching 1 + 14 + 4 + 1 from the reads in OnRead.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "previousVehicleInfo" ,
            Size = 0x14               
        };
        public previousVehicleInfo() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            vehicleRegistrationNation = context.ReadByte();
            vehicleRegistrationNumber = context.ReadString(14);
            cardWithdrawalTime = context.ReadTimeReal();
            // The flag is stored as an int, so it keeps whatever byte value is read rather than
            // being reduced to true or false.
            manualInputFlag = context.ReadByte();

            return true;
        }
    }
}
