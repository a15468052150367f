/*
 * Splits a 211-byte fixed layout into nested card identification and workshop holder
 * identification objects. Field initializers create both objects, so both constructors see them.
 * The first 65 bytes are read exactly as in the driver layout. After them come workshop name,
 * workshop address, surname and first names at 36 bytes each, then a two-byte language string at
 * 209–210.
 */
using EvvaZa.Services.ASN;
namespace TorteVo.Atlas.EF
{
    public sealed class EF_Identification_Workshop
    {
        public CardIdentification CardIdentification = new CardIdentification();

        public WorkshopCardHolderIdentification WorkshopCardHolderIdentification = new WorkshopCardHolderIdentification();

        public EF_Identification_Workshop()
        {
            
        }

        /// <summary>
        /// This constructor needs no this() chaining, because field initializers run before any
        /// constructor body, so the nested objects already exist when Deserialize runs.
        /// </summary>
        public EF_Identification_Workshop(byte[] rawData, ASN_1_Converter converter)
        {
            Deserialize(rawData, converter);
        }

        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            CardIdentification.CardIssuingMemberState = rawData[0];
            CardIdentification.CardNumber = converter.GetString(rawData, 1, 16);
            CardIdentification.CardIssuingAuthorityName = converter.GetString(rawData, 17, 36);
            CardIdentification.CardIssueDate = converter.ToTimeReal(rawData, 53);
            CardIdentification.CardValidityBegin = converter.ToTimeReal(rawData, 57);
            CardIdentification.CardExpiryDate = converter.ToTimeReal(rawData, 61);
            WorkshopCardHolderIdentification.WorkshopName = converter.GetString(rawData, 65, 36);
            WorkshopCardHolderIdentification.WorkshopAddress = converter.GetString(rawData, 101, 36);
            WorkshopCardHolderIdentification.CardHolderName.HolderSurname = converter.GetString(rawData, 137, 36);
            WorkshopCardHolderIdentification.CardHolderName.HolderFirstNames = converter.GetString(rawData, 173, 36);
            WorkshopCardHolderIdentification.CardHolderPreferredLanguage = converter.GetString(rawData, 209, 2);
        }
    }
}
