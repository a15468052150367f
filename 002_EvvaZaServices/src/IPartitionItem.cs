/*
 * Partition items expose 64-bit start and end positions and read themselves from a shared context.
 */
using System;

namespace EvvaZa.Services
{
    public interface IPartitionItem
    {
        Int64 StartPosition {get;}
        Int64 EndPosition { get; }

        bool Read(PartitionItemReadingContext context);
    }
}
