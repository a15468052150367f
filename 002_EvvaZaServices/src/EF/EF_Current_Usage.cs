/*
 * Reads the card's current session: when it was opened, and the registering nation and
 * registration number of the vehicle, exposed as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// The current session: open time 4, vehicle nation 1 and registration 14, 19 bytes.
    /// </summary>
    public class EF_Current_Usage : PartitionItem
    {
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Id = TachoCardFiles.EF_Current_Usage,
            Name = "EF_Current_Usage",
            Size = 19
        };

        public EF_Current_Usage()
            : base(ItemFileInfo)
        {
        }

        [XmlAttribute]
        public DateTime SessionOpenTime { get; set; }
        [XmlAttribute]
        public int VehicleRegistrationNation { get; set; }
        [XmlAttribute]
        public string VehicleRegistrationNumber { get; set; }

        /// <summary>
        /// The three reads follow the file order and consume 4 + 1 + 14 = 19 bytes, matching Size;
        /// reordering them would shift every field, and the method returns true once they complete.
        /// </summary>
        public override bool OnRead(PartitionItemReadingContext context)
        {
            SessionOpenTime = context.ReadTimeReal();
            VehicleRegistrationNation = context.ReadByte();
            VehicleRegistrationNumber = context.ReadString(14);
            return true;
        }
    }
}
