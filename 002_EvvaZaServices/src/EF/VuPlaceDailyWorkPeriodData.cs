/*
 * Reads a one-byte count of place records and then that many VuPlaceDailyWorkPeriodRecord entries
 * of 28 bytes each, appending them to records in stream order. For example, a count of 2 consumes
 * 1 + 2 × 28 = 57 bytes. A zero count reads nothing more and leaves records unchanged.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuPlaceDailyWorkPeriodData : PartitionItem
    {
        public List<VuPlaceDailyWorkPeriodRecord> records = new List<VuPlaceDailyWorkPeriodRecord>();

        [XmlAttribute] 
        public int noOfPlaceRecords
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuPlaceDailyWorkPeriodData" ,
            Size = 0x01               
        };
        public VuPlaceDailyWorkPeriodData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            noOfPlaceRecords = context.ReadByte();
            for (int i = 0; i < noOfPlaceRecords; i++)
            {
                VuPlaceDailyWorkPeriodRecord rec = new VuPlaceDailyWorkPeriodRecord();
                rec.Read(context);
                this.records.Add(rec);
            }

            return true;
        }
    }
}
