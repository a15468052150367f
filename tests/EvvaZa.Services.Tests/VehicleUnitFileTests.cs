using System;
using System.IO;
using System.Linq;
using System.Text;
using EvvaZa.Services;
using Xunit;

namespace EvvaZa.Services.Tests
{
    public class VehicleUnitFileTests
    {
        /// <summary>
        /// Text is written in this code page, so it only reads back as written if the reader
        /// decodes with the same one.
        /// </summary>
        static readonly Encoding Text = Encoding.GetEncoding(28595);

        static void Time(MemoryStream s, DateTime utc)
        {
            // Whole seconds since 1970-01-01 UTC, e.g. 2026-01-01 00:00 gives 1767225600. An int
            // holds times only up to 2038-01-19.
            var seconds = (int)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            // Most significant byte first.
            s.Write(new[] { (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds }, 0, 4);
        }

        static void Bytes(MemoryStream s, params byte[] bytes) { s.Write(bytes, 0, bytes.Length); }

        /// <summary>
        /// PadRight fills the field with spaces, e.g. "ООО ПЕРЕВОЗКИ" (13 characters) becomes 36.
        /// Longer text is not cut, and the bytes match the field length only while the code page
        /// has one byte per character.
        /// </summary>
        static void Chars(MemoryStream s, string text, int length) { Bytes(s, Text.GetBytes(text.PadRight(length))); }

        /// <summary>
        /// An overview partition (TREP 01) laid out in the chain's order, with no locks and no controls.
        /// </summary>
        static void Overview(MemoryStream s)
        {
            Bytes(s, 0x76, 0x01);
            Bytes(s, new byte[194]);                       // MemberStateCertificate
            Bytes(s, new byte[194]);                       // VUCertificate
            Chars(s, "XTA21099071234567", 17);             // VehicleIdentificationNumber
            Bytes(s, 0x2A); Chars(s, "А123ВС77", 14);      // VehicleRegistrationIdentification
            Time(s, new DateTime(2026, 3, 3, 12, 0, 0, DateTimeKind.Utc));
            // This time and the next form the downloadable period the test expects: 2026-01-01
            // 00:00 to 2026-03-03 11:00.
            Time(s, new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc));   // VuDownloadablePeriod
            Time(s, new DateTime(2026, 3, 3, 11, 0, 0, DateTimeKind.Utc));
            Bytes(s, 0x11);                                // CardSlotsStatus
            Time(s, new DateTime(2026, 2, 1, 0, 0, 0, DateTimeKind.Utc));   // VuDownloadActivityData
            // Fields of 18 and 36 characters.
            Chars(s, "RUD0000000123400", 18); Chars(s, "ООО ПЕРЕВОЗКИ", 36);
            Bytes(s, 0x00);                                // VuCompanyLocksData: no locks
            Bytes(s, 0x00);                                // VuControlActivityData: no controls
            Bytes(s, new byte[128]);                       // Signature
        }

        static byte[] VehicleUnitFile()
        {
            var s = new MemoryStream();
            Overview(s);
            // TREP 02: one day of activity, for 2026-03-02.
            Bytes(s, 0x76, 0x02);
            Time(s, new DateTime(2026, 3, 2, 0, 0, 0, DateTimeKind.Utc));
            // Three bytes, big-endian: 0x01*65536 + 0x86*256 + 0xA0 = 100000, as the test asserts.
            Bytes(s, 0x01, 0x86, 0xA0);                    // OdometerValueMidnight
            Bytes(s, 0x00, 0x00);                          // VuCardIWData: no records
            // A count of 2, then two 2-byte records. The test reads 0x19E0 as activity 3 (0x19E0
            // >> 11) at 480 minutes, which is 08:00 (0x19E0 & 0x7FF).
            Bytes(s, 0x00, 0x02, 0x00, 0x00, 0x19, 0xE0);  // VuActivityDailyData: break 00:00, driving 08:00
            Bytes(s, 0x00);                                // VuPlaceDailyWorkPeriodData: no records
            Bytes(s, 0x00, 0x00);                          // VuSpecificConditionData: no records
            Bytes(s, new byte[128]);                       // Signature
            // TREP 04 with a block count of 1 in two bytes.
            Bytes(s, 0x76, 0x04, 0x00, 0x01);              // one detailed speed block
            Time(s, new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Utc));
            // Sixty one-second speeds 0, 3, 6, ... rising by 3. From index 30 (90) they are capped
            // at 88, so index 59 is 88.
            Bytes(s, Enumerable.Range(0, 60).Select(i => (byte)Math.Min(i * 3, 88)).ToArray());
            Bytes(s, new byte[128]);                       // Signature
            return s.ToArray();
        }

        [Fact]
        public void VehicleUnitFileReadsItsOverviewAndDailyActivity()
        {
            var vu = new DDDReader().Read(new MemoryStream(VehicleUnitFile()), p => true).VUPartition;

            Assert.Equal("XTA21099071234567", vu.TREP01Partition.VehicleIdentificationNumber.IdentificationNumber);
            Assert.Equal("А123ВС77", vu.TREP01Partition.VehicleRegistrationIdentification.VehicleRegistrationNumber);
            Assert.Equal(new DateTime(2026, 1, 1), vu.TREP01Partition.VuDownloadablePeriod.MinDownloadableTime);
            Assert.Equal(new DateTime(2026, 3, 3, 11, 0, 0), vu.TREP01Partition.VuDownloadablePeriod.MaxDownloadableTime);

            var day = Assert.Single(vu.TREP02Partitions);
            Assert.Equal(100000, day.OdometerValueMidnight.Odometer);
            // Index 1 is the 0x19E0 record; index 0 is the break at 00:00.
            var change = day.VuActivityDailyData.records[1];
            Assert.Equal(3, change.Activity);
            Assert.Equal(TimeSpan.FromHours(8), change.TimeOfChange);

            var speeds = Assert.Single(vu.TREP04Partition.VuDetailedSpeedData.records);
            Assert.Equal(new DateTime(2026, 3, 2, 8, 0, 0), speeds.speedBlockBeginDate);
            Assert.Equal(60, speeds.speedsPerSecond.Length);
            Assert.Equal(new byte[] { 0, 3, 6 }, speeds.speedsPerSecond.Take(3));
            Assert.Equal(88, speeds.speedsPerSecond[59]);
        }

        [Fact]
        public void ASecondOverviewPartitionAndAnUnknownPartitionAreRefused()
        {
            var s = new MemoryStream();
            Overview(s);
            // A second TREP 01 in one file must throw rather than replace the first.
            Overview(s);
            var ex = Assert.Throws<InvalidOperationException>(() => new DDDReader().Read(s, p => true));
            Assert.StartsWith("Дублирование раздела", ex.Message);

            // An unknown tag still fails the whole read, even after a complete, valid file.
            var unknown = VehicleUnitFile().Concat(new byte[] { 0x76, 0x09, 0x00 }).ToArray();
            ex = Assert.Throws<InvalidOperationException>(() => new DDDReader().Read(new MemoryStream(unknown), p => true));
            Assert.Equal("Неподдерживаемый формат файла.", ex.Message);
        }
    }
}
