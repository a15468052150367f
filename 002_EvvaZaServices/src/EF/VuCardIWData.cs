/*
 * Reads a counted list of VuCardIWRecord entries: a signed 16-bit count, then that many records.
 * Each record is filled by its own Read from the shared context and appended to records in stream
 * order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuCardIWData : PartitionItem
    {
        public List<VuCardIWRecord> records = new List<VuCardIWRecord>();

        [XmlAttribute] 
        public int noOfVuCardIWRecords
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuCardIWData" ,
            Size = 0x02               
        };
        public VuCardIWData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            noOfVuCardIWRecords = context.ReadShort();
            // A zero or negative count reads nothing; the count is stored as read, not checked
            // against the stream length.
            for (int i = 0; i < noOfVuCardIWRecords; i++)
            {
                VuCardIWRecord rec = new VuCardIWRecord();
                rec.Read(context);
                this.records.Add(rec);
            }

            return true;
        }
    }
}
