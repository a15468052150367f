/*
 * Reads the card's fault records with the event file's record parser, so both lists hold
 * CardEventFaultRecord.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Card faults: two fault types of NoOfFaultsPerType records, in the event record layout.
    /// </summary>
    public class EF_Faults_Data : PartitionItem
    {
        [XmlArrayItem("CardFaultRecord"), XmlArray("CardFaultRecords")]
        public List<CardEventFaultRecord> CardFaultRecords = new List<CardEventFaultRecord>();

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Id = TachoCardFiles.EF_Faults_Data,
            Name = "EF_Faults_Data"
        };

        public EF_Faults_Data()
            : base(ItemFileInfo)
        {
        }

        public override bool OnRead(PartitionItemReadingContext context)
        {
            // Replaces the list with Size / 24 records. For example, 2 types × 24 records gives
            // 1152 bytes and 48 records, while a size of 0 gives an empty list.
            CardFaultRecords = EF_Events_Data.ReadRecords(context, fileInfo.Size);
            return true;
        }
    }
}
