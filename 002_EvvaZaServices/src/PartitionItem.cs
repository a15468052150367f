/*
 * Base class for card items that parse themselves from a PartitionItemReadingContext. Read records
 * the start position and throws DDDFileReadingException if fewer than Size bytes remain. It then
 * runs the subclass's OnRead, records the end position and reports progress under the item's name.
 */
using EvvaZa.Services.ASN;
using System.Diagnostics;
using System.IO;

namespace EvvaZa.Services
{
    [DebuggerDisplay("File={FileInfo.Name}; Start = {StartPosition}; EndPosition = {EndPosition}; ")]
    public abstract class PartitionItem : IPartitionItem
    {
        protected long startPosition;
        protected long endPosition;
        protected SmartCardFileInfo fileInfo;

        public abstract bool OnRead(PartitionItemReadingContext context);

        public PartitionItem(SmartCardFileInfo fileInfo)
        {
            // Copies the info, so setting Size from a header on one item leaves its type's shared
            // static ItemFileInfo unchanged.
            this.fileInfo = new SmartCardFileInfo { Id = fileInfo.Id, Name = fileInfo.Name, Size = fileInfo.Size };
        }

        public long StartPosition { get { return startPosition; } }
        public long EndPosition { get { return endPosition; } }
        public SmartCardFileInfo FileInfo { get { return fileInfo; } }
        public virtual bool Read(PartitionItemReadingContext context)
        {
            startPosition = context.Stream.Position;

            if ((context.Stream.Length - context.Stream.Position) < fileInfo.Size)
                throw new DDDFileReadingException(string.Format("Размер раздела выходит за границы файла. Раздел: {0:X} [{1} bytes]. ", fileInfo, fileInfo.Size), context.Stream.Position);

            // On failure, EndPosition keeps its previous value and no progress is reported.
            if (!OnRead(context))
                return false;

            endPosition = context.Stream.Position;
            // Returns false when the progress handler returns false, which the card chain turns
            // into an exception.
            return context.ReportProgress(string.Format("{0}", FileInfo.Name));
        }
    }
}
