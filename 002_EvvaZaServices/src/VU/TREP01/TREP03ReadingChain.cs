/*
 * Reads the single TREP03Partition, six items, from the stream into the file data. Read throws if
 * one is already stored and builds a ChainContext with the stream, an ISO-8859-5 converter, the
 * progress callback and a new partition. It fills that partition item by item and stores it only
 * at the end.
 */
using System;
using System.IO;
using System.Text;
using EvvaZa.Services.ASN;
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    internal class TREP03ReadingChain : IPartitionReadingChain
    {
        public static byte TREP
        {
            // Constant byte 0x03 tied to this chain.
            get { return 0x03; }
        }

        public void Read(Stream inputStream, DDDFileData fileContent, Func<ProgressInfo, bool> progressHandler)
        {
            // The duplicate check comes before any read, so a rejected call consumes nothing from
            // the stream.
            if (!Object.ReferenceEquals(fileContent.VUPartition.TREP03Partition, null))
            {
                throw new InvalidOperationException(string.Format("Дублирование раздела {0}", typeof(TREP03Partition).Name));
            }

            var context = new ChainContext(
                inputStream, 
                new ASN_1_Converter(Encoding.GetEncoding(28595)), 
                progressHandler
            );

            // Order matters: each item reads next from the shared context, and Signature must stay
            // last.
            context.Partition.VuFaultData             
                        = CreateAndReadItem<VuFaultData>(context);
            context.Partition.VuEventData             
                        = CreateAndReadItem<VuEventData>(context);
            context.Partition.VuOverSpeedingControlData 
                        = CreateAndReadItem<VuOverSpeedingControlData>(context);
            context.Partition.VuOverSpeedingEventData 
                        = CreateAndReadItem<VuOverSpeedingEventData>(context);
            context.Partition.VuTimeAdjustmentData    
                        = CreateAndReadItem<VuTimeAdjustmentData>(context);
            context.Partition.Signature               
                        = CreateAndReadItem<Signature>(context);

            // Stored only after all reads succeed, so an exception leaves the property null.
            fileContent.VUPartition.TREP03Partition 
                = context.Partition;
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
                Partition = new TREP03Partition();
            }

            public TREP03Partition Partition { get; private set; }
        }
    }
}
