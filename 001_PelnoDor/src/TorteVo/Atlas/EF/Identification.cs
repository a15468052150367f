/*
 * Splits a raw identification-file byte buffer into typed objects for a control card or a company
 * card, and defines the field holders that are filled and marked for XML attribute serialization.
 * Both readers parse the same 65-byte card prefix at offsets 0 to 64 into a CardIdentification,
 * then read card-type-specific holder fields from offset 65 onward. The converter passed in does
 * every string and time extraction, so results depend on its decoding. Deserialize writes into the
 * nested objects the field initializers created, so calling it again overwrites the previous
 * values in place.
 */
using System;
using System.Text;
using EvvaZa.Services.ASN;
using System.Xml.Serialization;

namespace TorteVo.Atlas.EF
{
    /// <summary>
    /// EF Identification
    /// </summary>
    public sealed class EF_Identification_Control
    {
        /// <summary>
        /// Holds the shared card prefix, bytes 0 to 64; created here so that Deserialize can assign
        /// its fields without a null check.
        /// </summary>
        public CardIdentification CardIdentification = new CardIdentification();

        public ControlCardHolderIdentification ControlCardHolderIdentification = new ControlCardHolderIdentification();

        public EF_Identification_Control() { }
        /// <summary>
        /// Parses at once; the parameterless constructor above leaves both parts unfilled, which is
        /// also the shape XmlSerializer needs to build an instance.
        /// </summary>
        public EF_Identification_Control(byte[] rawData, ASN_1_Converter converter)
        {
            Deserialize(rawData, converter);
        }

        /// <summary>
        /// Reads the buffer at fixed offsets, with no length check: an empty array throws
        /// IndexOutOfRangeException at rawData[0], and the deepest read reaches offset 209 plus
        /// two, so a full control layout spans 211 bytes.
        /// </summary>
        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            CardIdentification.CardIssuingMemberState = rawData[0];
            CardIdentification.CardNumber = converter.GetString(rawData, 1, 16);
            CardIdentification.CardIssuingAuthorityName = converter.GetString(rawData, 17, 36);
            // The three dates start four bytes apart (53, 57, 61), so the prefix ends at 65, where
            // the holder block begins.
            CardIdentification.CardIssueDate = converter.ToTimeReal(rawData, 53);
            CardIdentification.CardValidityBegin = converter.ToTimeReal(rawData, 57);
            CardIdentification.CardExpiryDate = converter.ToTimeReal(rawData, 61);
            
            // Holder strings advance in 36-byte strides: 65, 101, 137, 173; the two-byte language
            // field at 209 ends at 211, matching EF_Identification_Control's Size of 211.
            ControlCardHolderIdentification.controlBodyName = converter.GetString(rawData, 65, 36);
            ControlCardHolderIdentification.controlBodyAddress = converter.GetString(rawData, 101, 36);
            // Writes into the CardHolderName created by the initializer in
            // ControlCardHolderIdentification; replacing that object with null would make these
            // assignments throw.
            ControlCardHolderIdentification.CardHolderName.HolderSurname = converter.GetString(rawData,137,36);
            ControlCardHolderIdentification.CardHolderName.HolderFirstNames = converter.GetString(rawData, 173, 36);
            ControlCardHolderIdentification.CardHolderPreferredLanguage = converter.GetString(rawData, 209, 2);
        }
    }

    public sealed class EF_Identification_Company
    {
        public CardIdentification CardIdentification = new CardIdentification();
        public CompanyCardHolderIdentification CompanyCardHolderIdentification = new CompanyCardHolderIdentification();
        public EF_Identification_Company() { }
        public EF_Identification_Company(byte[] rawData, ASN_1_Converter converter)
        {
            Deserialize(rawData, converter);
        }

        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            // Same 65-byte prefix layout as the control reader, read from identical offsets.
            CardIdentification.CardIssuingMemberState = rawData[0];
            CardIdentification.CardNumber = converter.GetString(rawData, 1, 16);
            CardIdentification.CardIssuingAuthorityName = converter.GetString(rawData, 17, 36);
            CardIdentification.CardIssueDate = converter.ToTimeReal(rawData, 53);
            CardIdentification.CardValidityBegin = converter.ToTimeReal(rawData, 57);
            CardIdentification.CardExpiryDate = converter.ToTimeReal(rawData, 61);

            // Company fields use offsets 65 and 101, then a two-byte language field at 137, so the
            // layout ends at 139, matching EF_Identification_Company's Size of 139.
            CompanyCardHolderIdentification.CompanyName = converter.GetString(rawData, 65, 36);
            CompanyCardHolderIdentification.CompanyAddress = converter.GetString(rawData, 101, 36);
            CompanyCardHolderIdentification.CardHolderPreferredLanguage = converter.GetString(rawData, 137, 2);
        }
    }

    /// <summary>
    /// Every field carries XmlAttribute, so XmlSerializer writes this prefix as attributes on a
    /// single element rather than as child elements.
    /// </summary>
    public sealed class CardIdentification
    {
        [XmlAttribute]
        public byte CardIssuingMemberState;
        [XmlAttribute]
        public string CardNumber;
        [XmlAttribute]
        public string CardIssuingAuthorityName;
        [XmlAttribute]
        public DateTime CardIssueDate;
        [XmlAttribute]
        public DateTime CardValidityBegin;
        [XmlAttribute]
        public DateTime CardExpiryDate;
    }

    public sealed class DriverCardHolderIdentification
    {
        /// <summary>
        /// Has no XmlAttribute, so it serializes as a nested element holding the surname and
        /// first-names attributes.
        /// </summary>
        public CardHolderName CardHolderName = new CardHolderName();
        [XmlAttribute]
        public DateTime CardHolderBirthDate;
        [XmlAttribute]
        public string CardHolderPreferredLanguage;
    }

    public sealed class CompanyCardHolderIdentification
    {
        [XmlAttribute]
        public string CompanyName;
        [XmlAttribute]
        public string CompanyAddress;
        [XmlAttribute]
        public string CardHolderPreferredLanguage;
    }

    public sealed class ControlCardHolderIdentification
    {
        /// <summary>
        /// Фирма-владелец карты контролера
        /// </summary>
        [XmlAttribute]
        public string controlBodyName;
        /// <summary>
        /// адрес фирмы-владельца карты контрллера
        /// </summary>
        [XmlAttribute]
        public string controlBodyAddress;
        public CardHolderName CardHolderName = new CardHolderName();
        [XmlAttribute]
        public string CardHolderPreferredLanguage;
    }

    public sealed class WorkshopCardHolderIdentification
    {
        [XmlAttribute]
        public string WorkshopName;
        [XmlAttribute]
        public string WorkshopAddress;
        public CardHolderName CardHolderName = new CardHolderName();
        [XmlAttribute]
        public string CardHolderPreferredLanguage; 
    }

    /// <summary>
    /// Unlike the other holder classes, this one is not sealed; it is shared by the driver, control
    /// and workshop holders.
    /// </summary>
    public class CardHolderName
    {
        [XmlAttribute]
        public string HolderSurname;
        [XmlAttribute]
        public string HolderFirstNames;
    }
}
