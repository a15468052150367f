using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Places where daily work periods began or ended: a 1-byte newest-record pointer, then
    /// 10-byte records.
    /// </summary>
    public class EF_Places : PartitionItem
    {
        public const int HeaderSize = 1;
        public const int RecordSize = 10;

        [XmlArrayItem("PlaceRecord"), XmlArray("PlaceRecords")]
        public List<PlaceRecord> PlaceRecords = new List<PlaceRecord>();

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Id = TachoCardFiles.EF_Places,
            Name = "EF_Places"
        };

        public EF_Places()
            : base(ItemFileInfo)
        {
        }

        [XmlAttribute]
        public int PlacePointerNewestRecord { get; set; }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            PlacePointerNewestRecord = context.ReadByte();
            for (int i = 0; i < (fileInfo.Size - HeaderSize) / RecordSize; i++)
            {
                var re = new PlaceRecord();
                re.EntryTime = context.ReadTimeReal();
                re.EntryTypeDailyWorkPeriod = context.ReadByte();
                re.DailyWorkPeriodCountry = context.ReadByte();
                re.DailyWorkPeriodRegion = context.ReadByte();
                re.VehicleOdometerValue = context.ReadOdometer();
                PlaceRecords.Add(re);
            }
            return true;
        }
    }

    public sealed class PlaceRecord
    {
        [XmlAttribute]
        public DateTime EntryTime { get; set; }
        [XmlAttribute]
        public int EntryTypeDailyWorkPeriod { get; set; }
        [XmlAttribute]
        public int DailyWorkPeriodCountry { get; set; }
        [XmlAttribute]
        public int DailyWorkPeriodRegion { get; set; }
        [XmlAttribute]
        public int VehicleOdometerValue { get; set; }
    }
}
