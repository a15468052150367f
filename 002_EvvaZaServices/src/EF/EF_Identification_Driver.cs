/*
 * Reads the driver identification file: the card's issuing state, number, authority and dates,
 * then the holder's names, birth date and preferred language, all exposed as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Driver card identification: the card part (1 + 16 + 36 + 4 + 4 + 4 = 65 bytes) and the
    /// holder part (36 + 36 + 4 + 2 = 78 bytes), 143 in all.
    /// </summary>
    public class EF_Identification_Driver : PartitionItem
    {
        /// <summary>
        /// Uses the TachoCardFiles.EF_Identification id with a driver-specific name and the 143
        /// bytes of the driver layout.
        /// </summary>
        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo
        {
            Id = TachoCardFiles.EF_Identification,
            Name = "EF_Identification_Driver",
            Size = 143
        };

        public EF_Identification_Driver() : base(ItemFileInfo)
        {
        }

        [XmlAttribute]
        public int CardIssuingMemberState { get; set; }
        [XmlAttribute]
        public string CardNumber { get; set; }
        [XmlAttribute]
        public string CardIssuingAuthorityName { get; set; }
        [XmlAttribute]
        public DateTime CardIssueDate { get; set; }
        [XmlAttribute]
        public DateTime CardValidityBegin { get; set; }
        [XmlAttribute]
        public DateTime CardExpiryDate { get; set; }
        [XmlAttribute]
        public string HolderSurname { get; set; }
        [XmlAttribute]
        public string HolderFirstNames { get; set; }
        [XmlAttribute]
        public DateTime CardHolderBirthDate { get; set; }
        [XmlAttribute]
        public string CardHolderPreferredLanguage { get; set; }

        /// <summary>
        /// The card part comes first and the holder part second. Each fixed-width string read takes
        /// exactly its width, so one wrong width shifts every later field.
        /// </summary>
        public override bool OnRead(PartitionItemReadingContext context)
        {
            CardIssuingMemberState = context.ReadByte();
            CardNumber = context.ReadString(16);
            CardIssuingAuthorityName = context.ReadString(36);
            // Three consecutive 4-byte times: issue, validity begin and expiry.
            CardIssueDate = context.ReadTimeReal();
            CardValidityBegin = context.ReadTimeReal();
            CardExpiryDate = context.ReadTimeReal();
            HolderSurname = context.ReadString(36);
            HolderFirstNames = context.ReadString(36);
            // The birth date is read through ReadTimeReal like the other dates, 4 bytes, followed
            // by the 2-character language.
            CardHolderBirthDate = context.ReadTimeReal();
            CardHolderPreferredLanguage = context.ReadString(2);
            return true;
        }
    }
}
