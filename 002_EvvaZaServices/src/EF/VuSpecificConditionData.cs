/*
 * Reads the count of specific-condition entries as a signed 16-bit value, then that many 5-byte
 * SpecificConditionRecord entries, appending them to records in stream order. For example, a count
 * of 4 consumes 2 + 4 × 5 = 22 bytes; a zero or negative count reads no records.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuSpecificConditionData : PartitionItem
    {
        public List<SpecificConditionRecord> records = new List<SpecificConditionRecord>();

        [XmlAttribute] 
        public int noOfSpecificConditionRecords
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuSpecificConditionData" ,
            Size = 0x01               
        };
        public VuSpecificConditionData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            noOfSpecificConditionRecords = context.ReadShort();
            for (int i = 0; i < noOfSpecificConditionRecords; i++)
            {
                SpecificConditionRecord rec = new SpecificConditionRecord();
                rec.Read(context);
                this.records.Add(rec);
            }

            return true;
        }
    }
}
