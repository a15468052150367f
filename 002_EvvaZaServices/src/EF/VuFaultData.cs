/*
 * Reads a one-byte fault count and then that many VuFaultRecord entries, each filled by its own
 * Read from the shared context and appended to records in stream order. A zero count leaves the
 * list unchanged, and repeated reads on one instance append again.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuFaultData : PartitionItem
    {
        public List<VuFaultRecord> records = new List<VuFaultRecord>();

        [XmlAttribute] 
        public int noOfVuFaults
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuFaultData" ,
            Size = 0x01               
        };
        public VuFaultData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            noOfVuFaults = context.ReadByte();
            for (int i = 0; i < noOfVuFaults; i++)
            {
                VuFaultRecord rec = new VuFaultRecord();
                rec.Read(context);
                this.records.Add(rec);



            }

            return true;
        }
    }
}
