/*
 * Reads a one-byte count of time adjustments and then that many VuTimeAdjustmentRecord entries of
 * 98 bytes each, appending them to records in stream order. For example, a count of 2 consumes 1 +
 * 2 × 98 = 197 bytes. Existing records are kept, so repeated reads append again.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuTimeAdjustmentData : PartitionItem
    {
        public List<VuTimeAdjustmentRecord> records = new List<VuTimeAdjustmentRecord>();

        [XmlAttribute] 
        public int noOfVuTimeAdjRecords
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuTimeAdjustmentData" ,
            Size = 0x01               
        };
        public VuTimeAdjustmentData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            noOfVuTimeAdjRecords = context.ReadByte();
            for (int i = 0; i < noOfVuTimeAdjRecords; i++)
            {
                VuTimeAdjustmentRecord rec = new VuTimeAdjustmentRecord();
                rec.Read(context);
                this.records.Add(rec);
            }

            return true;
        }
    }
}
