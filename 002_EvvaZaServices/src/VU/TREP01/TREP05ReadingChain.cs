/*
 * Reads the single TREP05Partition from the stream: identification, paired sensor, calibration
 * data and a signature, in that order. It then stores the partition in the file data. A second
 * partition of this kind is rejected before any reading starts.
 */
using System;
using System.IO;
using System.Text;
using EvvaZa.Services.ASN;
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    internal class TREP05ReadingChain : IPartitionReadingChain
    {
        public static byte TREP
        {
            // Constant byte 0x05 tied to this chain.
            get { return 0x05; }
        }

        public void Read(Stream inputStream, DDDFileData fileContent, Func<ProgressInfo, bool> progressHandler)
        {
            if (!Object.ReferenceEquals(fileContent.VUPartition.TREP05Partition, null))
            {
                throw new InvalidOperationException(string.Format("Дублирование раздела {0}", typeof(TREP05Partition).Name));
            }

            // A new context per call gives the chain a fresh partition object and a converter
            // built on ISO-8859-5 encoding.
            var context = new ChainContext(
                inputStream, 
                new ASN_1_Converter(Encoding.GetEncoding(28595)), 
                progressHandler
            );

            // The four reads share the context and run in sequence; reordering them would change
            // which bytes each item receives.
            context.Partition.VuIdentification          
                        = CreateAndReadItem<VuIdentification>(context);
            context.Partition.SensorPaired              
                        = CreateAndReadItem<SensorPaired>(context);
            context.Partition.VuCalibrationData        
                        = CreateAndReadItem<VuCalibrationData>(context);
            context.Partition.Signature                 
                        = CreateAndReadItem<Signature>(context);

            // Assigned last, so a failed read leaves the property null.
            fileContent.VUPartition.TREP05Partition 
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
                Partition = new TREP05Partition();
            }

            public TREP05Partition Partition { get; private set; }
        }
    }
}
