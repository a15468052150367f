using System;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// One activity change word: bit 15 slot, bit 14 driving status, bit 13 card status, bits
    /// 12-11 activity, bits 10-0 minutes since midnight.
    /// </summary>
    public class ActivityChangeInfo
    {
        [XmlAttribute]
        public int Slot { get; set; }
        [XmlAttribute]
        public int DrivingStatus { get; set; }
        [XmlAttribute]
        public int CardStatus { get; set; }
        [XmlAttribute]
        public int Activity { get; set; }

        [XmlIgnore]
        public TimeSpan TimeOfChange { get; set; }

        /// <summary>
        /// XmlSerializer cannot write a TimeSpan as an attribute, so the time goes out as minutes.
        /// </summary>
        [XmlAttribute("TimeOfChange")]
        public int TimeOfChangeMinutes
        {
            get { return (int)TimeOfChange.TotalMinutes; }
            set { TimeOfChange = TimeSpan.FromMinutes(value); }
        }

        internal static ActivityChangeInfo FromWord(int word)
        {
            return new ActivityChangeInfo
            {
                Slot = (word >> 15) & 1,
                DrivingStatus = (word >> 14) & 1,
                CardStatus = (word >> 13) & 1,
                Activity = (word >> 11) & 3,
                TimeOfChange = TimeSpan.FromMinutes(word & 0x7FF)
            };
        }
    }
}
