/*
 * Wraps a single 4-byte time value as a partition item registered under the name CurrentDateTime
 * rather than the class name; OnRead stores what ReadTimeReal returns in DateTime.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class TimeReal : PartitionItem
    {
        public DateTime DateTime
        {
            get;set;
        }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "CurrentDateTime" ,
            Size = 4               
        };
        public TimeReal() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
           DateTime = context.ReadTimeReal();
           return true;
        }
    }
}
