/*
 * Decodes one specific-condition entry: a time followed by a one-byte condition type, 4 + 1 = 5
 * bytes as declared in ItemFileInfo. VuSpecificConditionData creates one per counted entry, and
 * both values are written as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class SpecificConditionRecord : PartitionItem
    {
        [XmlAttribute] 
        public DateTime entryTime
        {
            get; set;
        }
        [XmlAttribute] 
        public int specificConditionType
        {
            get; set;
        }


        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "SpecificConditionRecord" ,
            Size = 0x05               
        };
        public SpecificConditionRecord() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            entryTime = context.ReadTimeReal();
            specificConditionType = context.ReadByte();

            return true;
        }
    }
}
