/*
 * Decodes one event entry in fixed order: type and purpose bytes, begin and end times, four
 * 18-character card numbers, then a similar-events count. VuEventData creates one per counted
 * entry, and every value is written as an XML attribute.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuEventRecord : PartitionItem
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
        public string cardNumberDriverSlotBegin
        {
            get; set;
        }
        [XmlAttribute] 
        public string cardNumberCodriverSlotBegin
        {
            get; set;
        }
        [XmlAttribute] 
        public string cardNumberDriverSlotEnd
        {
            get; set;
        }
        [XmlAttribute] 
        public string cardNumberCodriverSlotEnd
        {
            get; set;
        }
        [XmlAttribute] 
        public int similarEventsNumber
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuEventRecord" ,
            Size = 0x65               
        };

        public VuEventRecord() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            eventType = context.ReadByte();
            eventRecordPurpose = context.ReadByte();
            eventBeginTime = context.ReadTimeReal();
            eventEndTime = context.ReadTimeReal();
            // Card numbers come in slot order, driver then codriver, first at the event's begin
            // and then at its end. Each read takes 18 characters, so one misplaced read shifts all
            // later fields.
            cardNumberDriverSlotBegin = context.ReadString(18);
            cardNumberCodriverSlotBegin = context.ReadString(18);
            cardNumberDriverSlotEnd = context.ReadString(18);
            cardNumberCodriverSlotEnd = context.ReadString(18);
            // The trailing byte is the similar-events count and must be read last, after all four
            // card numbers.
            similarEventsNumber = context.ReadByte();

            return true;
        }
    }
}
