/*
 * Reads the driver card's application identification section by creating a fresh
 * EF_DriverCardApplicationIdentification and passing the whole read to it, with this wrapper
 * keeping only that inner object as its result.
 */
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class EF_Application_Identification_Driver_new : PartitionItem
    {
        public EF_Application_Identification_Driver_new() : base(ItemFileInfo)
        {
        }

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_Application_Identification,
            Name = "EF_Application_Identification_Driver",
            Size = 10
        };

        public EF_DriverCardApplicationIdentification DriverCardApplicationIdentification { get; set; }

        /// <summary>
        /// A new inner object is created on every call, so a repeated read replaces the earlier
        /// result. Its Read gets the same context, and its return value is this item's result.
        /// </summary>
        public override bool OnRead(PartitionItemReadingContext context)
        {
            DriverCardApplicationIdentification = new EF_DriverCardApplicationIdentification();
            return DriverCardApplicationIdentification.Read(context);
        }
    }
}
