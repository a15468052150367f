/*
 * Decodes the card type from byte 0 and the structure version from bytes 1–2, then picks a display
 * name for that type. The raw-bytes constructor simply runs Deserialize, and the parameterless one
 * lets XmlSerializer build the object.
 */
using EvvaZa.Services.ASN;
using System.Xml.Serialization;

namespace TorteVo.Atlas.EF
{
    /// <summary>
    /// The first 3 bytes of the application identification: card type and structure version.
    /// </summary>
    public sealed class EF_Application_Identification_Header
    {
        public EF_Application_Identification_Header()
        {

        }

        public EF_Application_Identification_Header(byte[] rawData, ASN_1_Converter converter)
        {
            Deserialize(rawData, converter);
        }

        [XmlAttribute]
        public EquipmentType TypeOfTachographCardId { get; set; }

        [XmlAttribute]
        public string CardStructureVersion { get; set; }

        [XmlAttribute]
        public string TypeOfTachographCard { get; set; }

        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            TypeOfTachographCardId = converter.GetEquipmentType(rawData, 0);
            CardStructureVersion = converter.GetString(rawData, 1, 2);
            // Only these four types get a name. Any other value leaves TypeOfTachographCard as it
            // was: null on a new object, or the previous name when Deserialize runs again on the
            // same instance.
            switch (TypeOfTachographCardId)
            {
                case EquipmentType.DriverCard:
                    TypeOfTachographCard = "Карта водителя";
                    break;
                case EquipmentType.WorkshopCard:
                    TypeOfTachographCard = "Карта мастерской";
                    break;
                case EquipmentType.ControlCard:
                    TypeOfTachographCard = "Карта контролера";
                    break;
                case EquipmentType.CompanyCard:
                    TypeOfTachographCard = "Карта предприятия";
                    break;
            }
        }
    }
}
