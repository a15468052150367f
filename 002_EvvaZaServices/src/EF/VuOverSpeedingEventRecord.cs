/*
 * Decodes one over-speeding event: type and purpose bytes, begin and end times, maximum and
 * average speed bytes, the driver-slot card number at the begin, and a similar-events count.
 * VuOverSpeedingEventData creates one per counted entry, and all fields become XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuOverSpeedingEventRecord : PartitionItem
    {
        [XmlAttribute] 
        public int eventType
        {
            get; set;
        }
        [XmlAttribute] 
        public int eventRecordPurpose
        {
            get; set;
        }
        [XmlAttribute] 
        public DateTime eventBeginTime
        {
            get; set;
        }
        [XmlAttribute] 
        public DateTime eventEndTime
        {
            get; set;
        }
        [XmlAttribute] 
        public int maxSpeedValue
        {
            get; set;
        }
        [XmlAttribute] 
        public int averageSpeedValue
        {
            get; set;
        }
        [XmlAttribute] 
        public string CardNumberDriverSlotBegin
        {
            get; set;
        }
        [XmlAttribute] 
        public int similarEventsNumber
        {
            get; set;
        }


        /// <summary>
        /// 0x1f = 31 bytes, matching 1 + 1 + 4 + 4 + 1 + 1 + 18 + 1 from the reads in OnRead, with
        /// each time taking 4 bytes.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuOverSpeedingEventRecord" ,
            Size = 0x1f               
        };

        public VuOverSpeedingEventRecord() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            eventType = context.ReadByte();
            eventRecordPurpose = context.ReadByte();
            eventBeginTime = context.ReadTimeReal();
            eventEndTime = context.ReadTimeReal();
            maxSpeedValue = context.ReadByte();
            averageSpeedValue = context.ReadByte();
            // Only the driver-slot card number at the begin is kept here, read as 18 characters.
            CardNumberDriverSlotBegin = context.ReadString(18);
            similarEventsNumber = context.ReadByte();

            return true;
        }
    }
}
