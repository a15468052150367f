/*
 * Parses a 53-byte fixed layout into three public XML-attribute fields: a 36-byte authority
 * string, a nation byte and a 16-byte licence number.
 */
using EvvaZa.Services.ASN;
using System.Xml.Serialization;

namespace TorteVo.Atlas.EF
{
    public sealed class EF_Driving_Licence_Info
    {
        [XmlAttribute]
        public string DrivingLicenceIssuingAuthority;

        [XmlAttribute]
        public byte DrivingLicenceIssuingNation;

        [XmlAttribute]
        public string DrivingLicenceNumber;

        public EF_Driving_Licence_Info()
        {

        }

        public EF_Driving_Licence_Info(byte[] rawData, ASN_1_Converter converter)
        {
            Deserialize(rawData, converter);
        }

        /// <summary>
        /// The offsets run with no gaps, 0–35, then 36, then 37–52, so any array under 37 bytes
        /// throws IndexOutOfRangeException at rawData[36].
        /// </summary>
        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            DrivingLicenceIssuingAuthority = converter.GetString(rawData, 0, 36);
            DrivingLicenceIssuingNation = rawData[36];
            DrivingLicenceNumber = converter.GetString(rawData, 37, 16);
        }
    }
}
