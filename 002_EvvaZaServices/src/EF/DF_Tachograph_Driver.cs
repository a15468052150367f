/*
 * Read only moves the stream past the next data header through FindNextEF. CreateAndReadItem reads
 * one typed card file the way the card chain does. It matches the next header's id, takes the size
 * from the header when the item's is 0, runs the item, and throws if the stream did not stop
 * exactly at the declared end.
 */
using EvvaZa.Services.ASN;
using System;

namespace EvvaZa.Services.EF
{
    public class DF_Tachograph_Driver
    {
        internal void Read(PartitionItemReadingContext context)
        {
            context.Stream.FindNextEF();
        }
        private T CreateAndReadItem<T>(PartitionItemReadingContext context) where T : PartitionItem, new()
        {
            var item = new T();

            var headerInfo = context.Stream.FindNextEF();
            if (headerInfo.Id != item.FileInfo.Id)
                throw new InvalidOperationException(string.Format("Ошибка чтения раздела. Текущий раздел: {0:X} [{0}:{1} bytes]. Ожидаемый раздел: {2:X} [{2}:{3} bytes]. Позиция в файле: {4} [{5} bytes]. ",
                                                                                                  headerInfo.Id, headerInfo.Size, item.FileInfo.Id, item.FileInfo.Size, context.Stream.Position, context.Stream.Length));

            if (item.FileInfo.Size == 0)
                item.FileInfo.Size = headerInfo.Size;

            var endPosition = context.Stream.Position + item.FileInfo.Size;

            // The Boolean result of Read is not checked; only the final stream position decides
            // success.
            item.Read(context);

            if (endPosition != context.Stream.Position)
                throw new InvalidOperationException(string.Format("Раздел прочитан не полностью. Раздел: {0:X} [{0}:{1} bytes]. Позиция в файле: {2} [{3} bytes]. ", headerInfo.Id, headerInfo.Size, context.Stream.Position, context.Stream.Length));

            return item;
        }
    }
}
