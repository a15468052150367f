/*
 * Decodes an eleven-byte fixed layout into XML-serializable properties. Single bytes are read by
 * direct index, while the two-byte string and the two two-byte counts are read through the
 * converter. The parameterless constructor leaves every property at its default, and the other
 * constructor parses at once.
 */
using EvvaZa.Services.ASN;
using System.Xml.Serialization;

namespace TorteVo.Atlas.EF
{
    public sealed class EF_Application_Identification_Workshop
    {
        public EF_Application_Identification_Workshop()
        {

        }

        public EF_Application_Identification_Workshop(byte[] rawData, ASN_1_Converter converter)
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

        [XmlAttribute]
        public byte NoOfCalibrationRecords { get; set; }

        /// <summary>
        /// The layout is offset 0 card type, 1–2 version string, 3 and 4 per-type counts, 5–6 and
        /// 7–8 two-byte values, and 9 and 10 record counts, so an array shorter than 11 bytes fails
        /// at or before rawData[10].
        /// </summary>
        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            TypeOfTachographCardId = rawData[0];
            CardStructureVersion = converter.GetString(rawData, 1, 2);
            NoOfEventsPerType = rawData[3];
            NoOfFaultsPerType = rawData[4];
            ActivityStructureLength = converter.GetShort(rawData, 5);
            NoOfCardVehicleRecords = converter.GetShort(rawData, 7);
            NoOfCardPlaceRecords = rawData[9];
            NoOfCalibrationRecords = rawData[10];
        }
    }
}
