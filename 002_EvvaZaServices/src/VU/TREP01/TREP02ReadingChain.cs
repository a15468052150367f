/*
 * Reads one TREP02Partition of seven items from the stream and appends it to the file data's list.
 * Unlike the single-partition chains, it has no duplicate check, so any number of these can
 * accumulate. A ChainContext bundles the stream, an ISO-8859-5 converter, the progress callback
 * and the new partition. CreateAndReadItem makes each item read itself.
 */
using System;
using System.IO;
using System.Text;
using EvvaZa.Services.ASN;
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    internal class TREP02ReadingChain : IPartitionReadingChain
    {
        /// <summary>
        /// Constant byte 0x02 tied to this chain.
        /// </summary>
        public static byte TREP
        {
            get { return 0x02; }
        }

        public void Read(Stream inputStream, DDDFileData fileContent, Func<ProgressInfo, bool> progressHandler)
        {
            var context = new ChainContext(
                inputStream, 
                new ASN_1_Converter(Encoding.GetEncoding(28595)), 
                progressHandler
            );

            // Items are read in sequence from the shared context, so this order fixes what each
            // one consumes. Signature is read last, although it is declared first in the
            // partition.
            context.Partition.TimeReal 
                            = CreateAndReadItem<TimeReal>(context);
            context.Partition.OdometerValueMidnight             
                            = CreateAndReadItem<OdometerValue>(context);
            context.Partition.VuCardIWData                      
                            = CreateAndReadItem<VuCardIWData>(context);
            context.Partition.VuActivityDailyData               
                            = CreateAndReadItem<VuActivityDailyData>(context);
            context.Partition.VuPlaceDailyWorkPeriodData        
                            = CreateAndReadItem<VuPlaceDailyWorkPeriodData>(context);
            context.Partition.VuSpecificConditionData           
                            = CreateAndReadItem<VuSpecificConditionData>(context);
            context.Partition.Signature                          
                            = CreateAndReadItem<Signature>(context);
           
            // Added only after all seven items are read, so a failure leaves the list unchanged.
            fileContent.VUPartition.TREP02Partitions
                .Add(context.Partition);
        }

        private T CreateAndReadItem<T>(PartitionItemReadingContext context)
            where T : PartitionItem, new()
        {
            var item = new T();
            item.Read(context);
            return item;
        }

        public class ChainContext : PartitionItemReadingContext
        {
            public ChainContext(Stream inputStream, ASN_1_Converter converter, Func<ProgressInfo, bool> progressHandler) 
                : base(inputStream, converter, progressHandler)
            {
                Partition = new TREP02Partition();
            }

            public TREP02Partition Partition { get; private set; }
        }
    }
}
