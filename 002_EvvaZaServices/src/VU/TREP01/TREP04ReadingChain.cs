/*
 * Reads the single TREP04Partition from the stream, detailed speed data first and then a
 * signature, and stores it in the file data. A second partition of this kind is rejected before
 * anything is read.
 */
using System;
using System.IO;
using System.Text;
using EvvaZa.Services.ASN;
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    internal class TREP04ReadingChain : IPartitionReadingChain
    {
        public static byte TREP
        {
            // Constant byte 0x04 tied to this chain.
            get { return 0x04; }
        }

        public void Read(Stream inputStream, DDDFileData fileContent, Func<ProgressInfo, bool> progressHandler)
        {
            // Throws if a TREP04 partition is already present; nothing is read from the stream in
            // that case.
            if (!Object.ReferenceEquals(fileContent.VUPartition.TREP04Partition, null))
            {
                throw new InvalidOperationException(string.Format("Дублирование раздела {0}", typeof(TREP04Partition).Name));
            }

            // The context carries the stream, a converter built on ISO-8859-5 encoding, the
            // progress callback and the new partition being filled.
            var context = new ChainContext(
                inputStream, 
                new ASN_1_Converter(Encoding.GetEncoding(28595)), 
                progressHandler
            );

            // Speed data must be read before the signature, since both take their bytes from the
            // same context in turn.
            context.Partition.VuDetailedSpeedData      
                        = CreateAndReadItem<VuDetailedSpeedData>(context);
            context.Partition.Signature                
                        = CreateAndReadItem<Signature>(context);

            fileContent.VUPartition.TREP04Partition 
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
                Partition = new TREP04Partition();
            }

            public TREP04Partition Partition { get; private set; }
        }
    }
}
