/*
 * Holds one TREP03 partition: fault, event, overspeeding and time adjustment data plus a
 * signature, all filled by TREP03ReadingChain.
 */
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    public class TREP03Partition
    {
        public Signature Signature { get; set; }
        public VuFaultData VuFaultData { get; set; }
        public VuEventData VuEventData { get; set; }
        public VuOverSpeedingControlData VuOverSpeedingControlData { get; set; }
        public VuOverSpeedingEventData VuOverSpeedingEventData { get; set; }
        public VuTimeAdjustmentData VuTimeAdjustmentData { get; set; }
    }
}
