/*
 * Parses a driver card's application identification into properties that XmlSerializer writes as
 * attributes. The parameterless constructor lets the serializer build the object, and the other
 * fills it at once through Deserialize.
 */
using EvvaZa.Services.ASN;
using System.Xml.Serialization;

namespace TorteVo.Atlas.EF
{
    /// <summary>
    /// Application identification of a driver card, read from fixed byte offsets: the workshop
    /// layout without the calibration count, 10 bytes.
    /// </summary>
    public sealed class EF_Application_Identification_Driver
    {
        public EF_Application_Identification_Driver()
        {

        }

        public EF_Application_Identification_Driver(byte[] rawData, ASN_1_Converter converter)
        {
            Deserialize(rawData, converter);
        }

        [XmlAttribute]
        public byte TypeOfTachographCardId { get; set; }

        [XmlAttribute]
        public string CardStructureVersion { get; set; }

        [XmlAttribute]
        public byte NoOfEventsPerType { get; set; }

        [XmlAttribute]
        public byte NoOfFaultsPerType { get; set; }

        [XmlAttribute]
        public int ActivityStructureLength { get; set; }

        [XmlAttribute]
        public int NoOfCardVehicleRecords { get; set; }

        [XmlAttribute]
        public byte NoOfCardPlaceRecords { get; set; }

        /// <summary>
        /// Byte layout: 0 card type, 1–2 version, 3 events, 4 faults, 5–6 activity length, 7–8
        /// vehicle records, 9 place records; rawData shorter than 10 bytes makes one of the reads
        /// fail.
        /// </summary>
        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            TypeOfTachographCardId = rawData[0];
            CardStructureVersion = converter.GetString(rawData, 1, 2);
            NoOfEventsPerType = rawData[3];
            NoOfFaultsPerType = rawData[4];
            // The ushort cast keeps both 2-byte counts within 0 to 65535 before they widen to int.
            ActivityStructureLength = (ushort)converter.GetShort(rawData, 5);
            NoOfCardVehicleRecords = (ushort)converter.GetShort(rawData, 7);
            NoOfCardPlaceRecords = rawData[9];
        }
    }
}
