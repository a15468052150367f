/*
 * Reads a one-byte count of over-speeding events and then that many VuOverSpeedingEventRecord
 * entries of 31 bytes each, appending them to records in stream order. For example, a count of 3
 * consumes 1 + 3 × 31 = 94 bytes. Records are never cleared before appending.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuOverSpeedingEventData : PartitionItem
    {
        public List<VuOverSpeedingEventRecord> records = new List<VuOverSpeedingEventRecord>();

        [XmlAttribute] 
        public int noOfVuOverSpeedingEvents
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuOverSpeedingEventData" ,
            Size = 0x01               
        };
        public VuOverSpeedingEventData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            noOfVuOverSpeedingEvents = context.ReadByte();
            for (int i = 0; i < noOfVuOverSpeedingEvents; i++)
            {
                VuOverSpeedingEventRecord rec = new VuOverSpeedingEventRecord();
                rec.Read(context);
                this.records.Add(rec);



            }

            return true;
        }
    }
}
