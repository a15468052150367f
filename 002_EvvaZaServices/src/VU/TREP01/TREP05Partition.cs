/*
 * Holds VU identification, paired sensor and calibration data plus a signature, filled by
 * TREP05ReadingChain.
 */
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    public class TREP05Partition
    {
        public Signature Signature { get; set; }
        public VuIdentification VuIdentification { get; set; }
        public SensorPaired SensorPaired { get; set; }
        public VuCalibrationData VuCalibrationData { get; set; }
    }
}
