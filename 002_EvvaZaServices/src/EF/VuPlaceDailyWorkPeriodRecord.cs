/*
 * Decodes one place entry for a daily work period: the full card number, the entry time, an
 * entry-type byte, country and region bytes, and a 3-byte odometer value, all written as XML
 * attributes.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuPlaceDailyWorkPeriodRecord : PartitionItem
    {
        [XmlAttribute] 
        public string fullCardNumber
        {
            get; set;
        }
        [XmlAttribute] 
        public DateTime entryTime
        {
            get; set;
        }
        [XmlAttribute] 
        public int entryTypeDailyWorkPeriod
        {
            get; set;
        }
        [XmlAttribute] 
        public int dailyWorkPeriodCountry
        {
            get; set;
        }
        [XmlAttribute] 
        public int dailyWorkPeriodRegion
        {
            get; set;
        }
        [XmlAttribute] 
        public int vehicleOdometerValue
        {
            get; set;
        }


        /// <summary>
        /// 0x1c = 28 bytes, matching 18 + 4 + 1 + 1 + 1 + 3 from the reads in OnRead.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuPlaceDailyWorkPeriodRecord" ,
            Size = 0x1c               
        };
        public VuPlaceDailyWorkPeriodRecord() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            fullCardNumber = context.ReadString(18);
            entryTime = context.ReadTimeReal();
            entryTypeDailyWorkPeriod = context.ReadByte();
            dailyWorkPeriodCountry = context.ReadByte();
            dailyWorkPeriodRegion = context.ReadByte();
            // The odometer is read last through ReadOdometer, which takes 3 bytes rather than a
            // single byte like the preceding fields.
            vehicleOdometerValue = context.ReadOdometer();

            return true;
        }
    }
}
