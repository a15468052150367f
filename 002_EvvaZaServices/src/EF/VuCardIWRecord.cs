/*
 * Reads one composite record as a cardHolderName block followed by a previousVehicleInfo block,
 * each a fresh PartitionItem reading from the same context. Swapping the two Read calls would
 * misalign every field, since both consume the stream in turn.
 */
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class VuCardIWRecord : PartitionItem
    {
        public cardHolderName cardHolderName
        {
            get; set;
        }
        public previousVehicleInfo previousVehicleInfo
        { get; set; }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Name = "VuCardIWRecord" ,
            Size = 0x6d               
        };
        public VuCardIWRecord() 
            : base( ItemFileInfo )
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            cardHolderName = new cardHolderName();
            cardHolderName.Read(context);
            previousVehicleInfo = new previousVehicleInfo();
            previousVehicleInfo.Read(context);

            return true;
        }
    }
}
