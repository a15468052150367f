/*
 * Decodes the vehicles-used section of a card: a 2-byte newest-record pointer followed by fixed
 * 31-byte vehicle records. Each record becomes a CardVehicleRecord and is collected for XML
 * output. OnRead derives the record count from the section size held in fileInfo. It then reads
 * every field in stream order through the context readers, so the reads must stay in that exact
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    public class EF_Vehicles_Used : PartitionItem
    {

        public const int HeaderSize = 2;
        /// <summary>
        /// 31 bytes per record: 3 + 3 for the odometers, 4 + 4 for the times, 1 nation byte, a
        /// 14-byte registration and a 2-byte BCD counter, matching the reads in OnRead.
        /// </summary>
        public const int RecordSize = 31;
        [XmlArrayItem("CardVehicleRecord"), XmlArray("CardVehiclesUsed")]
        public List<CardVehicleRecord> CardVehicleRecords = new List<CardVehicleRecord>();

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Id = TachoCardFiles.EF_Vehicles_Used,
            Name = "EF_Vehicles_Used"
        };

        public EF_Vehicles_Used()
            : base(ItemFileInfo)
        {
        }
        /// <summary>
        /// Указатель на последнюю запись
        /// </summary>
        [XmlIgnore]
        public int VehiclePointerNewestRecord
        {
            get;set;
        }


        public override bool OnRead(PartitionItemReadingContext context)
        {
          VehiclePointerNewestRecord = context.ReadShort();
          // A header-only section holds no records, so reading stops after the pointer.
          if (fileInfo.Size == 2)
          {
              return true;
          }
          // Integer division drops a trailing partial record. For example, Size 100 gives (100 -
          // 2) / 31 = 3 records, with 5 bytes left unread. Records are appended, so a second
          // OnRead on the same instance would add duplicates.
          int recordCount = (fileInfo.Size - HeaderSize) / RecordSize;
          for (int i = 0; i < recordCount; i++)
          {
              var re = new CardVehicleRecord();
              re.VehicleOdometerBegin = context.ReadOdometer();
              re.VehicleOdometerEnd   = context.ReadOdometer();
              re.VehicleFirstUse =  context.ReadTimeReal();
              re.VehicleLastUse  = context.ReadTimeReal();
              re.VehicleRegistrationNation = context.ReadByte();
              re.VehicleRegistrationNumber = context.ReadString( 14 );
              re.VuDataBlockCounter = context.ReadBCD( 2 );
              CardVehicleRecords.Add( re );
          }
          return true;
        }
    }
    /// <summary>
    /// Holds one decoded vehicle record; every property is written as an XML attribute of a
    /// CardVehicleRecord element.
    /// </summary>
    public sealed class CardVehicleRecord
    {
        [XmlAttribute]
        public int VehicleOdometerBegin
        {
            get;
            set;
        }
        [XmlAttribute]
        public int VehicleOdometerEnd
        {
            get;
            set;
        }
        [XmlAttribute]
        public DateTime VehicleFirstUse
        {
            get;
            set;
        }
        [XmlAttribute]
        public DateTime VehicleLastUse
        {
            get;
            set;
        }
        [XmlAttribute]
        public int VehicleRegistrationNation
        {
            get;
            set;
        }
        [XmlAttribute]
        public string VehicleRegistrationNumber
        {
            get;
            set;
        }
        [XmlAttribute]
        public int VuDataBlockCounter
        {
            get;
            set;
        }
    }
}
