/*
 * Holds the items of one TREP02 partition. TREP02ReadingChain assigns these properties in a
 * different order from the one declared here, reading the signature last.
 */
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    public class TREP02Partition
    {
        public Signature Signature { get; set; }
        public TimeReal TimeReal { get; set; }
        public OdometerValue OdometerValueMidnight { get; set; }
        public VuCardIWData VuCardIWData { get; set; }
        public VuActivityDailyData VuActivityDailyData { get; set; }
        public VuPlaceDailyWorkPeriodData VuPlaceDailyWorkPeriodData { get; set; }
        public VuSpecificConditionData VuSpecificConditionData { get; set; }
    }
}
