/*
 * Rebuilds the daily activity records from the card's cyclic activity area. OnRead reads the two
 * pointers and takes the rest of the file as one buffer. It then walks from the oldest record to
 * the newest, stepping by each record's own length. Unwrap copies each record out so that one
 * running past the buffer end continues from byte 0, and each copy is parsed through a fresh
 * reading context into a CardActivityDailyRecord.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace EvvaZa.Services.EF
{
    /// <summary>
    /// Driver activity: two pointers, then a cyclic buffer of daily records that may wrap at its
    /// end. The size (4 + ActivityStructureLength) comes from the section header.
    /// </summary>
    public class EF_Driver_Activity_Data : PartitionItem
    {
        /// <summary>
        /// The two 2-byte pointers that precede the cyclic buffer.
        /// </summary>
        public const int HeaderSize = 4;
        /// <summary>
        /// Daily record header: previous length 2, length 2, date 4, presence counter 2, distance
        /// 2.
        /// </summary>
        public const int DailyRecordHeaderSize = 12;

        public static readonly SmartCardFileInfo ItemFileInfo = new SmartCardFileInfo()
        {
            Id = TachoCardFiles.EF_Driver_Activity_Data,
            Name = "EF_Driver_Activity_Data"
        };

        public EF_Driver_Activity_Data()
            : base(ItemFileInfo)
        {
        }

        [XmlAttribute]
        public int ActivityPointerOldestDayRecord { get; set; }
        [XmlAttribute]
        public int ActivityPointerNewestRecord { get; set; }

        [XmlArrayItem("CardActivityDailyRecord"), XmlArray("CardActivityDailyRecords")]
        public List<CardActivityDailyRecord> CardActivityDailyRecords = new List<CardActivityDailyRecord>();

        /// <summary>
        /// Walks the records from the oldest to the newest, following each record length and
        /// wrapping at the buffer end.
        /// </summary>
        public override bool OnRead(PartitionItemReadingContext context)
        {
            ActivityPointerOldestDayRecord = (ushort)context.ReadShort();
            ActivityPointerNewestRecord = (ushort)context.ReadShort();
            var buffer = context.ReadBytes(fileInfo.Size - HeaderSize);
            // An empty buffer, or an oldest pointer outside it, yields no records rather than an
            // error.
            if (buffer.Length == 0 || ActivityPointerOldestDayRecord >= buffer.Length)
                return true;

            var position = ActivityPointerOldestDayRecord;
            // Each record is at least its header, so the walk ends after one turn of the buffer.
            for (int walked = 0; walked < buffer.Length; )
            {
                // Bytes 2–3 of a record hold its own length; reading them through Unwrap still
                // works when the record starts at the buffer's last byte.
                var recordLength = (ushort)context.Converter.GetShort(Unwrap(buffer, position + 2, 2), 0);
                if (recordLength < DailyRecordHeaderSize)
                    break;
                // Example: in a 100-byte buffer, a 20-byte record at 90 is copied from bytes 90–99
                // and then 0–9.
                var recordContext = new PartitionItemReadingContext(new MemoryStream(Unwrap(buffer, position, recordLength)), context.Converter, context.progressHandler);
                var record = new CardActivityDailyRecord();
                record.PreviousRecordLength = (ushort)recordContext.ReadShort();
                record.RecordLength = (ushort)recordContext.ReadShort();
                record.RecordDate = recordContext.ReadTimeReal();
                record.DailyPresenceCounter = recordContext.ReadBCD(2);
                record.DayDistance = (ushort)recordContext.ReadShort();
                // Activity words fill the rest of the record: a 20-byte record holds (20 - 12) / 2
                // = 4.
                for (int i = 0; i < (recordLength - DailyRecordHeaderSize) / 2; i++)
                    record.ActivityChangeInfo.Add(ActivityChangeInfo.FromWord((ushort)recordContext.ReadShort()));
                CardActivityDailyRecords.Add(record);

                // The newest record is parsed before the walk stops here, so it is included.
                if (position == ActivityPointerNewestRecord)
                    break;
                // The modulo wraps the next start, as in (90 + 20) % 100 = 10.
                position = (position + recordLength) % buffer.Length;
                walked += recordLength;
            }
            return true;
        }

        private static byte[] Unwrap(byte[] buffer, int start, int length)
        {
            var bytes = new byte[length];
            for (int i = 0; i < length; i++)
                bytes[i] = buffer[(start + i) % buffer.Length];
            return bytes;
        }
    }

    /// <summary>
    /// One daily record as read from the buffer; RecordLength includes the 12-byte header.
    /// </summary>
    public sealed class CardActivityDailyRecord
    {
        [XmlAttribute]
        public int PreviousRecordLength { get; set; }
        [XmlAttribute]
        public int RecordLength { get; set; }
        [XmlAttribute]
        public DateTime RecordDate { get; set; }
        [XmlAttribute]
        public int DailyPresenceCounter { get; set; }
        [XmlAttribute]
        public int DayDistance { get; set; }

        public List<ActivityChangeInfo> ActivityChangeInfo = new List<ActivityChangeInfo>();
    }
}
