using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Card events: six event types of NoOfEventsPerType records, 24 bytes each. The size comes
    /// from the section header.
    /// </summary>
    public class EF_Events_Data : PartitionItem
    {
        public const int RecordSize = 24;

        [XmlArrayItem("CardEventRecord"), XmlArray("CardEventRecords")]
        public List<CardEventFaultRecord> CardEventRecords = new List<CardEventFaultRecord>();

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Id = TachoCardFiles.EF_Events_Data,
            Name = "EF_Events_Data"
        };

        public EF_Events_Data()
            : base(ItemFileInfo)
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            CardEventRecords = ReadRecords(context, fileInfo.Size);
            return true;
        }

        /// <summary>
        /// Reads as many 24-byte records as the size holds: type 1, begin time 4, end time 4,
        /// vehicle nation 1 and registration 14.
        /// </summary>
        internal static List<CardEventFaultRecord> ReadRecords(PartitionItemReadingContext context, int size)
        {
            var records = new List<CardEventFaultRecord>();
            for (int i = 0; i < size / RecordSize; i++)
            {
                var re = new CardEventFaultRecord();
                re.Type = context.ReadByte();
                re.BeginTime = context.ReadTimeReal();
                re.EndTime = context.ReadTimeReal();
                re.VehicleRegistrationNation = context.ReadByte();
                re.VehicleRegistrationNumber = context.ReadString(14);
                records.Add(re);
            }
            return records;
        }
    }

    /// <summary>
    /// An event or fault record of a driver card; both files share this layout.
    /// </summary>
    public sealed class CardEventFaultRecord
    {
        [XmlAttribute]
        public int Type { get; set; }
        [XmlAttribute]
        public DateTime BeginTime { get; set; }
        [XmlAttribute]
        public DateTime EndTime { get; set; }
        [XmlAttribute]
        public int VehicleRegistrationNation { get; set; }
        [XmlAttribute]
        public string VehicleRegistrationNumber { get; set; }
    }
}
