/*
 * Splits a 143-byte fixed layout into two nested objects, card identification and holder
 * identification. The parameterless constructor creates both objects, and Deserialize then fills
 * them field by field. Strings and timestamps are read through the converter at fixed offsets, and
 * only the member-state byte is read directly.
 */
using EvvaZa.Services.ASN;
namespace TorteVo.Atlas.EF
{
    public sealed class EF_Identification_Driver
    {
        public CardIdentification CardIdentification;

        public DriverCardHolderIdentification DriverCardHolderIdentification;

        public EF_Identification_Driver()
        {
            CardIdentification = new CardIdentification();
            DriverCardHolderIdentification = new DriverCardHolderIdentification();
        }

        /// <summary>
        /// Chaining to this() is required because the nested objects are created only there, and
        /// without it Deserialize would dereference null fields.
        /// </summary>
        public EF_Identification_Driver(byte[] rawData, ASN_1_Converter converter) : this()
        {
            Deserialize(rawData, converter);
        }

        public void Deserialize(byte[] rawData, ASN_1_Converter converter)
        {
            CardIdentification.CardIssuingMemberState = rawData[0];
            CardIdentification.CardNumber = converter.GetString(rawData, 1, 16);
            CardIdentification.CardIssuingAuthorityName = converter.GetString(rawData, 17, 36);
            // Each of the three dates takes four bytes, at 53, 57 and 61, so holder data starts at
            // 65.
            CardIdentification.CardIssueDate = converter.ToTimeReal(rawData, 53);
            CardIdentification.CardValidityBegin = converter.ToTimeReal(rawData, 57);
            CardIdentification.CardExpiryDate = converter.ToTimeReal(rawData, 61);
            DriverCardHolderIdentification.CardHolderName.HolderSurname = converter.GetString(rawData, 65, 36);
            DriverCardHolderIdentification.CardHolderName.HolderFirstNames = converter.GetString(rawData, 101, 36);
            DriverCardHolderIdentification.CardHolderBirthDate = converter.ToTimeReal(rawData, 137);
            DriverCardHolderIdentification.CardHolderPreferredLanguage = converter.GetString(rawData, 141, 2);
        }
    }
}
