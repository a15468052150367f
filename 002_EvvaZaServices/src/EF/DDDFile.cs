/*
 * Defines the XML-serializable result of reading DDD data, with root element Data. DDDFileData
 * holds one card partition and one vehicle-unit partition. The card partition stays null until a
 * card block is read, while the vehicle-unit partition is created with the object. CardPartition
 * has one property for each file the card chain reads, filled in the same order.
 */
using EvvaZa.Services.ASN;
using EvvaZa.Services.VU.TREP01;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    [XmlRoot("Data")]
    public class DDDFileData
    {
        [XmlElement("Card")]
        public CardPartition CardPartition;

        [XmlElement("VU")]
        public VUPartition VUPartition = new VUPartition();
    }

    public class CardPartition
    {
        public EF_ICC ICC { get; set; }
        public EF_IC IC { get; set; }
        public EF_Application_Identification_Driver_new Application_Identification { get; set; }
        public EF_Card_Certificate_GOST Card_Certificate_GOST { get; set; }
        public EF_Key_Identificators Key_Identificators { get; set; }
        public EF_CA_Certificate_GOST CA_Certificate_GOST { get; set; }
        public EF_Identification_Driver Identification { get; set; }
        public EF_Card_Download_Driver Card_Download { get; set; }

        public EF_CardDrivingLicenceInformation Driving_Licence_Info { get; set; }
        public EF_Events_Data Events_Data { get; set; }
        public EF_Faults_Data Faults_Data { get; set; }

        public EF_Driver_Activity_Data Driver_Activity_Data { get; set; }
        public EF_Vehicles_Used Vehicles_Used { get; set; }
        public EF_Places Places { get; set; }

        public EF_Current_Usage Current_Usage { get; set; }
        public EF_Control_Activity_Data Control_Activity_Data { get; set; }
        public EF_Specific_Conditions Specific_Conditions { get; set; }
    }

    public class VUPartition
    {
        [XmlElement("Overview")]
        public TREP01Partition TREP01Partition;

        [XmlElement("Events_Faults")]
        public TREP03Partition TREP03Partition;

        [XmlElement("DetailedSpeed")]
        public TREP04Partition TREP04Partition;

        [XmlElement("CalibrationData")]
        public TREP05Partition TREP05Partition;

        /// <summary>
        /// The only multi-valued part, serialized as Activity elements under Activities; each other
        /// TREP part holds a single value.
        /// </summary>
        [XmlArray("Activities"), XmlArrayItem("Activity")]
        public List<TREP02Partition> TREP02Partitions = new List<TREP02Partition>();
    }
}
