/*
 * Holds one odometer reading as a partition item of declared Size 3; OnRead fills Odometer through
 * ReadOdometer and always reports success, with no unit conversion applied here.
 */
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class OdometerValue : PartitionItem
    {
        public int Odometer
        {
            get;set;
        }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "OdometerValue" ,
            Size = 3               
        };
        public OdometerValue() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
           Odometer = context.ReadOdometer();
           return true;
        }
    }
}
