/*
 * Reads a signed 16-bit block count and then that many VuDeatailedSpeedBlock entries of 64 bytes
 * each, appending them to records in stream order. A zero or negative count leaves the list as it
 * was.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuDetailedSpeedData : PartitionItem
    {
        public List<VuDeatailedSpeedBlock> records = new List<VuDeatailedSpeedBlock>();

        [XmlAttribute] 
        public int noOfSpeedBlocks
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuDetailedSpeedData" ,
            Size = 0x02               
        };
        public VuDetailedSpeedData() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            noOfSpeedBlocks = context.ReadShort();
            for (int i = 0; i < noOfSpeedBlocks; i++)
            {
                VuDeatailedSpeedBlock rec = new VuDeatailedSpeedBlock();
                // Each block reads itself from the shared context, so blocks must be consumed in
                // order.
                rec.Read(context);
                this.records.Add(rec);
            }
            return true;
        }
    }
}
