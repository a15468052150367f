/*
 * Decodes one speed block: a begin time followed by 60 raw bytes, 4 + 60 = 64 (0x40) as declared.
 * The bytes are kept undecoded and written as a hexBinary XML attribute; VuDetailedSpeedData reads
 * these blocks back to back.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuDeatailedSpeedBlock : PartitionItem
    {
    

        [XmlAttribute] 
        public DateTime speedBlockBeginDate
        {
            get; set;
        }
        [XmlAttribute(DataType = "hexBinary")] 
        public byte[] speedsPerSecond
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuDeatailedSpeedBlock" ,
            Size = 0x40               
        };
        public VuDeatailedSpeedBlock() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            speedBlockBeginDate = context.ReadTimeReal();
            speedsPerSecond = context.ReadBytes(60);

            return true;
        }
    }
}
