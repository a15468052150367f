/*
 * Reads one driver-card block from a stream into a new CardPartition and stores it on the
 * DDDFileData. Read walks the card's elementary files in a fixed order, and each step goes through
 * CreateAndReadItem. That method finds the next data header with FindNextEF, checks its id against
 * the item type, lets the item parse itself through the shared ChainContext and checks that the
 * stream stopped at the declared end. Any mismatch or failed item throws
 * InvalidOperationException, so the call order in Read must match the file order in the stream.
 */
using EvvaZa.Services.ASN;
using EvvaZa.Services.EF;
using System;
using System.Text;

namespace EvvaZa.Services
{
    internal class CardDDDReadingChain
    {
        /// <summary>
        /// Adds to the base reading context the CardPartition being filled; each Read call creates
        /// a fresh, empty partition.
        /// </summary>
        public class ChainContext : PartitionItemReadingContext
        {
            public CardPartition Partition { get; private set; }
            public ChainContext(System.IO.Stream inputStream, ASN_1_Converter converter, Func<ProgressInfo, bool> progressHandler) : base(inputStream, converter, progressHandler)
            {
                Partition = new CardPartition();
            }
        }

        const int headerSize = 5;
        internal void Read(System.IO.Stream inputStream, DDDFileData fileContent, Func<ProgressInfo, bool> progressHandler)
        {
            // Every item in this block decodes text through this converter using code page 28595.
            ChainContext context = new ChainContext(inputStream, new ASN_1_Converter(Encoding.GetEncoding(28595)), progressHandler);
            context.Partition.ICC = CreateAndReadItem<EF_ICC>(context);
            context.Partition.IC = CreateAndReadItem<EF_IC>(context);

            // The third data file must be application identification. Its header is located here
            // only to check the card's equipment type before the driver items are read.
            var headerInfo = inputStream.FindNextEF();
            if (headerInfo.Id != TachoCardFiles.EF_Application_Identification)
                throw new InvalidOperationException(string.Format("Третий раздел файла типа {0}. Ожидается раздел типа {1}. Позиция в файле: {2} [{3} bytes].", headerInfo.Id, TachoCardFiles.EF_Application_Identification, inputStream.Position, inputStream.Length));
            var technology = context.ReadEquipmentType();
            if (technology != EquipmentType.DriverCard)
                throw new InvalidOperationException(string.Format("Тип загружаемых файлов должен быть {0}. Выбранный файл имеет тип {1}. ", EquipmentType.DriverCard, technology));
            // Steps back over the five header bytes and the one equipment-type byte just consumed.
            // CreateAndReadItem then finds this same header again and the item reads its body from
            // the start.
            inputStream.Position -= (headerSize + 1);

            context.Partition.Application_Identification = CreateAndReadItem<EF_Application_Identification_Driver_new>(context);
            context.Partition.Card_Certificate_GOST = CreateAndReadItem<EF_Card_Certificate_GOST>(context);
            context.Partition.Key_Identificators = CreateAndReadItem<EF_Key_Identificators>(context);
            context.Partition.CA_Certificate_GOST = CreateAndReadItem<EF_CA_Certificate_GOST>(context);
            context.Partition.Identification = CreateAndReadItem<EF_Identification_Driver>(context);
            context.Partition.Card_Download = CreateAndReadItem<EF_Card_Download_Driver>(context);

            context.Partition.Driving_Licence_Info = CreateAndReadItem<EF_CardDrivingLicenceInformation>(context);
            context.Partition.Events_Data = CreateAndReadItem<EF_Events_Data>(context);
            context.Partition.Faults_Data = CreateAndReadItem<EF_Faults_Data>(context);

            context.Partition.Driver_Activity_Data = CreateAndReadItem<EF_Driver_Activity_Data>(context);
            context.Partition.Vehicles_Used = CreateAndReadItem<EF_Vehicles_Used>(context);

            context.Partition.Places = CreateAndReadItem<EF_Places>(context);

            context.Partition.Current_Usage = CreateAndReadItem<EF_Current_Usage>(context);
            context.Partition.Control_Activity_Data = CreateAndReadItem<EF_Control_Activity_Data>(context);
            context.Partition.Specific_Conditions = CreateAndReadItem<EF_Specific_Conditions>(context);

            // Skips any header-flagged entries after the last item and consumes the next data
            // header, leaving the stream at that entry's body for the caller's loop.
            inputStream.FindNextEF();

            // Overwrites any card partition stored by an earlier card block in the same stream.
            fileContent.CardPartition = context.Partition;
            return;
        }
        private T CreateAndReadItem<T>(PartitionItemReadingContext context) where T : PartitionItem, new()
        {
            var item = new T();

            var headerInfo = context.Stream.FindNextEF();
            if (headerInfo.Id != item.FileInfo.Id)
                throw new InvalidOperationException(string.Format("Ошибка чтения раздела {0} ", item.FileInfo.Id));

            // When the item declares no fixed size, the header's length is used. For example, a
            // header length of 16 read with the stream at 100 gives endPosition 116.
            if (item.FileInfo.Size == 0)
                item.FileInfo.Size = headerInfo.Size;

            var endPosition = context.Stream.Position + item.FileInfo.Size;

            if (!item.Read(context))
                throw new InvalidOperationException(string.Format("Не удалось считать файл Раздел: {0:X} [{0}:{1} bytes]. Позиция в файле: {2} [{3} bytes]. ", headerInfo.Id, headerInfo.Size, context.Stream.Position, context.Stream.Length));
            if (endPosition != context.Stream.Position)
            {
                // Driver activity data may end short of or past its declared length; the stream is
                // moved to the declared end instead of failing.
                if (item.FileInfo.Id == TachoCardFiles.EF_Driver_Activity_Data)
                    context.Stream.Position = endPosition;
                else
                    throw new InvalidOperationException(string.Format("Раздел прочитан не полностью. Раздел: {0:X} [{0}:{1} bytes]. Позиция в файле: {2} [{3} bytes]. ", headerInfo.Id, headerInfo.Size, context.Stream.Position, context.Stream.Length));
            }
            return item;
        }
    }
}
