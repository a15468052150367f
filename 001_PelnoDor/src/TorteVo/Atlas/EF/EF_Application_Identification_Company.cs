/*
 * Decodes a fixed-layout byte record into XML-serializable properties: a type byte at offset 0, a
 * two-byte string at offsets 1–2 and a count read from the two bytes starting at offset 3.
 */
using EvvaZa.Services.ASN;
using System.Xml.Serialization;

namespace TorteVo.Atlas.EF
{
    public sealed class EF_Application_Identification_Company
    {
        public EF_Application_Identification_Company()
        {

        }

        public EF_Application_Identification_Company(byte[] rawData, ASN_1_Converter converter)
        {
            Deserialize(rawData, converter);
        }

        [XmlAttribute]
        public byte TypeOfTachographCardId { get; set; }

        [XmlAttribute]
        public string CardStructureVersion { get; set; }

        [XmlAttribute]
        public int NoOfControlActivityRecords { get; set; }

        /// <summary>
        /// Overwrites every property, and an empty array throws IndexOutOfRangeException at
        /// rawData[0].
        /// </summary>
        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            TypeOfTachographCardId = rawData[0];
            CardStructureVersion = converter.GetString(rawData, 1, 2);
            NoOfControlActivityRecords = converter.GetShort(rawData, 3);
        }
    }
}
