/*
 * Holds detailed speed data and its signature, filled by TREP04ReadingChain.
 */
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    public class TREP04Partition
    {
        public Signature Signature { get; set; }
        public VuDetailedSpeedData VuDetailedSpeedData { get; set; }
    }
}
