/*
 * Reads one TREP01Partition of eleven items from the stream into the file data. Read rejects a
 * duplicate and builds a ChainContext holding the stream, an ISO-8859-5 converter, the progress
 * callback and a new partition. It then fills that partition item by item and stores it.
 */
using System;
using System.IO;
using System.Text;
using EvvaZa.Services.ASN;
using EvvaZa.Services.EF;

namespace EvvaZa.Services.VU.TREP01
{
    internal class TREP01ReadingChain : IPartitionReadingChain
    {
        /// <summary>
        /// Constant byte 0x01 tied to this chain; because it is static, it is available without an
        /// instance.
        /// </summary>
        public static byte TREP
        {
            get { return 0x01; }
        }

        public void Read(Stream inputStream, DDDFileData fileContent, Func<ProgressInfo, bool> progressHandler)
        {
            // Only one partition of this kind is allowed per file data. If one is already stored,
            // this throws before anything is read, so the stream position is unchanged.
            if (!Object.ReferenceEquals(fileContent.VUPartition.TREP01Partition, null))
            {
                throw new InvalidOperationException(string.Format("Дублирование раздела {0}",typeof(TREP01Partition).Name));
            }

            var context = new ChainContext(
                inputStream, 
                new ASN_1_Converter(Encoding.GetEncoding(28595)), 
                progressHandler
            );

            // The items share one context and are read one after another, so this order decides
            // which part of the stream each item consumes; the signature comes last.
            context.Partition.MemberStateCertificate      
                        = CreateAndReadItem<MemberStateCertificate>(context);
            context.Partition.VUCertificate               
                        = CreateAndReadItem<VUCertificate>(context);
            context.Partition.VehicleIdentificationNumber 
                        = CreateAndReadItem<VehicleIdentificationNumber>(context);
            context.Partition.VehicleRegistrationIdentification 
                        = CreateAndReadItem<VehicleRegistrationIdentification>(context);
            context.Partition.CurrentDateTime             
                        = CreateAndReadItem<TimeReal>(context);
            context.Partition.VuDownloadablePeriod        
                        = CreateAndReadItem<VuDownloadablePeriod>(context);
            context.Partition.CardSlotsStatus             
                        = CreateAndReadItem<CardSlotsStatus>(context);
            context.Partition.VuDownloadActivityData      
                        = CreateAndReadItem<VuDownloadActivityData>(context);
            context.Partition.VuCompanyLocksData          
                        = CreateAndReadItem<VuCompanyLocksData>(context);
            context.Partition.VuControlActivityData       
                        = CreateAndReadItem<VuControlActivityData>(context);
            context.Partition.Signature                   
                        = CreateAndReadItem<Signature>(context);
            
            // The partition is attached only after every item has been read, so an exception
            // during reading leaves the file data without a partial partition.
            fileContent.VUPartition.TREP01Partition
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
                Partition = new TREP01Partition();
            }

            public TREP01Partition Partition { get; private set; }
        }
    }
}
