/*
 * Parses tachograph DDD data in two ways. The first Read scans the stream from its start: each
 * block introduced by byte 0x76 goes to a vehicle-unit chain chosen by the next byte, every other
 * block goes to the card chain, and all of them fill one DDDFileData. The second Read walks
 * elementary files one by one. It looks up a handler type by file id, or by file id plus card
 * type, and lets each handler parse its body through a ReadingContext, turning most problems into
 * warnings rather than exceptions. Both depend on setting Position and reading Length, so the
 * stream must be seekable.
 */
using EvvaZa.Services.ASN;
using EvvaZa.Services.EF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace EvvaZa.Services
{
    public class DDDReader
    {
        /// <summary>
        /// CardDDDReadingChain has no instance fields, so this one instance serves every card block
        /// in every call.
        /// </summary>
        private readonly CardDDDReadingChain blockedDDDReadingChain = new CardDDDReadingChain();

        const byte rowFormat = 0x76;
        const int headerSize = 5;
        /// <summary>
        /// Handlers that apply to a file id whatever the card type.
        /// </summary>
        static Dictionary<TachoCardFiles, Type> eFs = new Dictionary<TachoCardFiles, Type>();
        /// <summary>
        /// Handlers keyed by file id plus TypeOfTachographCardId, consulted only when eFs has no
        /// entry. One id can map to different types: EF_Specific_Conditions with 1 gives
        /// EF_Specific_Conditions, and with 2 gives EF_WorkShop_Specific_Conditions.
        /// </summary>
        static Dictionary<KeyValuePair<TachoCardFiles, int>, Type> eFsByTypeOfTachographCardId = new Dictionary<KeyValuePair<TachoCardFiles, int>, Type>();
        /// <summary>
        /// Shared by every ReadingContext built in the second Read.
        /// </summary>
        static ASN_1_Converter converter = new ASN_1_Converter(Encoding.GetEncoding(28595));
        static Dictionary<int, IPartitionReadingChain> rowPartitionReadingChains;

        static DDDReader()
        {
            eFs.Add(TachoCardFiles.EF_Application_Identification, typeof(EF_Application_Identification));
            eFs.Add(TachoCardFiles.EF_Card_Download, typeof(EF_Card_Download));
            eFs.Add(TachoCardFiles.EF_Company_Activity_Data, typeof(EF_Company_Activity_Data));
            eFs.Add(TachoCardFiles.EF_Controller_Activity_Data, typeof(EF_Controller_Activity_Data));
            eFs.Add(TachoCardFiles.EF_Archive_Requests, typeof(EF_Archive_Requests));
            eFsByTypeOfTachographCardId.Add(new KeyValuePair<TachoCardFiles, int>(TachoCardFiles.EF_Specific_Conditions, 1), typeof(EF_Specific_Conditions));
            eFsByTypeOfTachographCardId.Add(new KeyValuePair<TachoCardFiles, int>(TachoCardFiles.EF_Temporary_Cert, 2), typeof(EF_Temporary_Cert));
            eFsByTypeOfTachographCardId.Add(new KeyValuePair<TachoCardFiles, int>(TachoCardFiles.EF_Cert_Request, 2), typeof(EF_Cert_Request));
            eFsByTypeOfTachographCardId.Add(new KeyValuePair<TachoCardFiles, int>(TachoCardFiles.EF_VU_Cert, 2), typeof(EF_VU_Cert));
            eFsByTypeOfTachographCardId.Add(new KeyValuePair<TachoCardFiles, int>(TachoCardFiles.EF_VU_Cert_Request, 2), typeof(EF_VU_Cert_Request));
            eFsByTypeOfTachographCardId.Add(new KeyValuePair<TachoCardFiles, int>(TachoCardFiles.EF_Calibration, 2), typeof(EF_Calibration));
            eFsByTypeOfTachographCardId.Add(new KeyValuePair<TachoCardFiles, int>(TachoCardFiles.EF_Specific_Conditions, 2), typeof(EF_WorkShop_Specific_Conditions));
        }

        /// <summary>
        /// The chain table is created lazily with double-checked locking and filled with one chain
        /// per TREP value.
        /// </summary>
        static bool TryGetPartitionReadingChain(int trep, out IPartitionReadingChain partitionReadingChain)
        {
            if (object.ReferenceEquals(rowPartitionReadingChains, null))
                lock (typeof(DDDReader))
                    if (object.ReferenceEquals(rowPartitionReadingChains, null))
                        rowPartitionReadingChains = new Dictionary<int, IPartitionReadingChain>
                        {
                            { VU.TREP01.TREP01ReadingChain.TREP, new VU.TREP01.TREP01ReadingChain() },
                            { VU.TREP01.TREP02ReadingChain.TREP, new VU.TREP01.TREP02ReadingChain() },
                            { VU.TREP01.TREP03ReadingChain.TREP, new VU.TREP01.TREP03ReadingChain() },
                            { VU.TREP01.TREP04ReadingChain.TREP, new VU.TREP01.TREP04ReadingChain() },
                            { VU.TREP01.TREP05ReadingChain.TREP, new VU.TREP01.TREP05ReadingChain() },
                        };

            return rowPartitionReadingChains.TryGetValue(trep, out partitionReadingChain);
        }
        public DDDFileData Read(
             System.IO.Stream inputStream
            , Func<ProgressInfo, bool> progressHandler
            )
        {
            // Always restarts from the beginning, whatever position the caller left.
            inputStream.Position = 0;

            var content = new DDDFileData();
            while (inputStream.Position < inputStream.Length)
            {
                int rf = inputStream.ReadByte();
                // The marker byte opens a vehicle-unit block, and the byte after it picks the
                // chain. A value with no registered chain stops the whole read with
                // InvalidOperationException.
                if (rf == rowFormat)
                {
                    var rfi = inputStream.ReadByte();
                    IPartitionReadingChain partitionReadingChain = null;
                    if (!TryGetPartitionReadingChain(rfi, out partitionReadingChain))
                        throw new InvalidOperationException("Неподдерживаемый формат файла.");
                    partitionReadingChain.Read(inputStream, content, progressHandler);
                    continue;
                }
                else
                    inputStream.Position -= 1;
                // Any other first byte starts a card block, so that byte was pushed back and the
                // card chain reads from the block's first header.
                blockedDDDReadingChain.Read(inputStream, content, progressHandler);
            }
            // If no card block was read, CardPartition stays null.
            return content;
        }

        /// <summary>
        /// A header cut off by the stream's end, or a length running past it, throws. Unknown,
        /// failed, duplicate or partly read files become warnings in the returned DFTachograph.
        /// </summary>
        public DFTachograph Read(Stream inputStream, DDDFileDescription dddFileDesc, Action efReadHandler)
        {
            if (object.ReferenceEquals(inputStream, null))
                throw new ArgumentNullException("rawData");

            if (inputStream.Length == 0)
                throw new ArgumentOutOfRangeException("rawData");

            inputStream.Position = 0;

            var filesDictionary = new Dictionary<TachoCardFiles, IEF>();
            var warnings = new List<string>();
            while (inputStream.Position < inputStream.Length)
            {
                // Called once per loop pass, including passes that skip a file, so it counts
                // headers rather than parsed files.
                if (!object.ReferenceEquals(efReadHandler, null))
                    efReadHandler();

                // Needs the 5 header bytes: 2 for the id, 1 for the header flag and 2 for the
                // length.
                if (inputStream.Position + headerSize > inputStream.Length)
                    throw new InvalidOperationException(string.Format("Размер раздела меньше размера заголовка. Позиция в файле: {0} [{1} bytes].", inputStream.Position, inputStream.Length));
                TachoCardFiles efNumber = (TachoCardFiles)inputStream.ReadBEUshort();

                // Only flag 0x01 marks a header entry, whose body is skipped whole; any other flag
                // value is treated as data.
                bool isHeader = inputStream.ReadByte() == 0x01;
                ushort efLen = inputStream.ReadBEUshort();
                if (inputStream.Position + efLen > inputStream.Length)
                    throw new InvalidOperationException(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", efNumber, efLen, inputStream.Position - headerSize, inputStream.Length));

                if (isHeader)
                {
                    inputStream.Position += efLen;
                    continue;
                }

                Type efType = null;
                // eFs takes precedence when both tables could match; a file found in neither is
                // skipped with a warning.
                if (!eFs.TryGetValue(efNumber, out efType) && !eFsByTypeOfTachographCardId.TryGetValue(new KeyValuePair<TachoCardFiles, int>(efNumber, dddFileDesc.TypeOfTachographCardId), out efType))
                {
                    warnings.Add(string.Format("Не найден обработчик раздела. Раздел: {0:X} [{0}:{1} bytes]. Позиция в файле: {2} [{3} bytes].", efNumber, efLen, inputStream.Position - headerSize, inputStream.Length));
                    inputStream.Position += efLen;
                    continue;
                }
                var ef = Activator.CreateInstance(efType) as IEF;
                if (object.ReferenceEquals(ef, null))
                {
                    warnings.Add(string.Format("Ошибка создания обработчика раздела. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", efNumber, efLen, inputStream.Position - headerSize, inputStream.Length));
                    inputStream.Position += efLen;
                    continue;
                }
                // The first successfully read copy of a file id is kept, and later ones are
                // skipped with a warning.
                if (filesDictionary.ContainsKey(efNumber))
                {
                    warnings.Add(string.Format("Дублирование раздела. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", efNumber, efLen, inputStream.Position - headerSize, inputStream.Length));
                    inputStream.Position += efLen;
                    continue;
                }

                // Holds the body's start position; the expected end is this value plus efLen.
                var endOfEFPosition = inputStream.Position;
                // The context gets the files read so far, the shared converter, the description
                // and this file's length.
                var context = new ReadingContext(filesDictionary, converter, inputStream, dddFileDesc, efLen);
                if (ef.Read(context))
                    filesDictionary.Add(efNumber, ef);
                else
                    warnings.Add(string.Format("Ошибка обработки. Раздел: {0:X} [{1} bytes]. Позиция в файле: {2} [{3} bytes].", efNumber, efLen, inputStream.Position - headerSize, inputStream.Length, inputStream.Position));

                // Handler warnings are kept whether or not the read succeeded.
                warnings.AddRange(context.WarningList);
                // A handler that stops short or reads too far produces a warning, and the stream
                // is set to the declared end so the next header is read from the right place. For
                // example, a body starting at 20 with efLen 10 always continues at 30.
                if (endOfEFPosition + efLen != inputStream.Position)
                {
                    warnings.Add(string.Format("Раздел обработан не полностью. Раздел: {0:X} [{0}:{1} bytes]. Позиция в файле: {2} [{3} bytes]. Обработано: [{4} bytes]. ", efNumber, efLen, inputStream.Position - headerSize, inputStream.Length, inputStream.Position - endOfEFPosition));
                    inputStream.Position = endOfEFPosition + efLen;
                }
            }
            return new DFTachograph(filesDictionary.Values, warnings, dddFileDesc);
        }
    }

    public static class StreamExtentions
    {
        /// <summary>
        /// Reads two bytes most significant first on any host, so 0x05 0x0A gives 1290.
        /// </summary>
        public static ushort ReadBEUshort(this System.IO.Stream stream)
        {
            byte[] buffer = new byte[2];
            stream.Read(buffer, 0, 2);
            return (ushort)((buffer[0] << 8) | buffer[1]);
        }
    }
}
