/*
 * Decodes one timestamp from the start of the byte array and exposes it as an XML attribute. The
 * parameterless constructor leaves it at DateTime.MinValue.
 */
using EvvaZa.Services.ASN;
using System;
using System.Xml.Serialization;

namespace TorteVo.Atlas.EF
{
    public sealed class EF_Card_Download
    {
        public EF_Card_Download()
        {

        }

        public EF_Card_Download(byte[] rawData, ASN_1_Converter converter)
        {
            Deserialize(rawData, converter);
        }

        [XmlAttribute]
        public DateTime LastCardDownload { get; set; }

        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            LastCardDownload = converter.ToTimeReal(rawData, 0);
        }
    }
}
