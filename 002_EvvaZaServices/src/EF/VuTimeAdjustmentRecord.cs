/*
 * Decodes one time-adjustment entry: the old and new times, then the workshop name, address and
 * card number as fixed-length strings, all written as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuTimeAdjustmentRecord : PartitionItem
    {
        [XmlAttribute] 
        public DateTime oldTimeValue
        {
            get; set;
        }
        [XmlAttribute] 
        public DateTime newTimeValue
        {
            get; set;
        }
        [XmlAttribute] 
        public string workshopName
        {
            get; set;
        }
        [XmlAttribute] 
        public string workshopAddress
        {
            get; set;
        }
        [XmlAttribute] 
        public string workshopCardNumber
        {
            get; set;
        }


        /// <summary>
        /// 0x62 = 98 bytes, matching 4 + 4 + 36 + 36 + 18 from the reads in OnRead.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuTimeAdjustmentRecord" ,
            Size = 0x62               
        };
        public VuTimeAdjustmentRecord() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // The old time must be read before the new one; swapping them would silently reverse
            // the adjustment.
            oldTimeValue = context.ReadTimeReal();
            newTimeValue = context.ReadTimeReal();
            workshopName = context.ReadString(36);
            workshopAddress = context.ReadString(36);
            workshopCardNumber = context.ReadString(18);

            return true;
        }
    }
}
