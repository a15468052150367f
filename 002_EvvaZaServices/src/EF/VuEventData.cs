/*
 * Reads a one-byte count stored in noOfVuFaults and then that many VuEventRecord entries from the
 * shared context, appending each to records in stream order. Records are appended, so reading the
 * same instance twice would repeat them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuEventData : PartitionItem
    {
        public List<VuEventRecord> records = new List<VuEventRecord>();

        [XmlAttribute] 
        public int noOfVuFaults
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuEventData" ,
            Size = 0x01               
        };
        public VuEventData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            noOfVuFaults = context.ReadByte();
            for (int i = 0; i < noOfVuFaults; i++)
            {
                VuEventRecord rec = new VuEventRecord();
                rec.Read(context);
                this.records.Add(rec);



            }

            return true;
        }
    }
}
