using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvvaZa.Services;
using EvvaZa.Services.EF;
using Xunit;

namespace EvvaZa.Services.Tests
{
    public class DriverCardFileTests
    {
        static readonly Dictionary<ushort, byte[]> Card = CardFile.Load(CardFile.DataPath("driver-card.txt"));

        static DDDFileData Read(byte[] file, Func<ProgressInfo, bool> handler = null)
        {
            return new DDDReader().Read(new MemoryStream(file), handler ?? (p => true));
        }

        static DateTime Utc(int y, int m, int d, int h = 0, int mi = 0)
        {
            return new DateTime(y, m, d, h, mi, 0, DateTimeKind.Utc);
        }

        [Fact]
        public void DriverCardDownloadFileReadsBackWhatTheCardHolds()
        {
            var progress = new List<ProgressInfo>();
            var card = Read(CardFile.WriteDownloadFile(Card), p => { progress.Add(p); return true; }).CardPartition;

            Assert.Equal("RUD0000000123400", card.Identification.CardNumber);
            Assert.Equal("ИВАНОВ", card.Identification.HolderSurname);
            Assert.Equal("ИВАН ИВАНОВИЧ", card.Identification.HolderFirstNames);
            Assert.Equal("ГИБДД МОСКВА", card.Identification.CardIssuingAuthorityName);
            Assert.Equal(Utc(2027, 4, 30), card.Identification.CardExpiryDate);
            Assert.Equal(0x00123456, card.ICC.SerialNumber);
            Assert.Equal(325, card.ICC.MonthYear);
            Assert.Equal(2, card.Application_Identification.DriverCardApplicationIdentification.NoOfEventsPerType);

            Assert.Equal(12, card.Events_Data.CardEventRecords.Count);
            var ev = card.Events_Data.CardEventRecords[0];
            Assert.Equal(5, ev.Type);
            Assert.Equal(Utc(2026, 3, 1, 8, 45), ev.EndTime);
            Assert.Equal("А123ВС77", ev.VehicleRegistrationNumber);
            Assert.Equal(0x31, card.Faults_Data.CardFaultRecords[0].Type);

            Assert.Equal(3, card.Vehicles_Used.CardVehicleRecords.Count);
            Assert.Equal(100250, card.Vehicles_Used.CardVehicleRecords[0].VehicleOdometerEnd);
            Assert.Equal(3, card.Places.PlaceRecords.Count);
            Assert.Equal(Utc(2026, 3, 1, 7, 50), card.Places.PlaceRecords[0].EntryTime);
            Assert.Equal("А123ВС77", card.Current_Usage.VehicleRegistrationNumber);
            Assert.Equal("RUC0000000000700", card.Control_Activity_Data.ControlActivityRecord.CardNumber);
            Assert.Equal(56, card.Specific_Conditions.SpecificConditionRecords.Count);
            Assert.Equal(1, card.Specific_Conditions.SpecificConditionRecords[0].specificConditionType);

            // The oldest day record lies at the end of the cyclic buffer and wraps to its start.
            var days = card.Driver_Activity_Data.CardActivityDailyRecords;
            Assert.Equal(new[] { Utc(2026, 3, 1), Utc(2026, 3, 2) }, days.Select(d => d.RecordDate));
            Assert.Equal(120, days[0].DayDistance);
            var change = days[0].ActivityChangeInfo[1];
            Assert.Equal(3, change.Activity);
            Assert.Equal(TimeSpan.FromHours(8), change.TimeOfChange);
            Assert.Equal(new[] { 0, 2, 3 }, days[1].ActivityChangeInfo.Select(c => c.Activity));

            Assert.Contains(progress, p => p.Message == "EF_Identification_Driver" && p.CurProgress < p.MaxProgress);
        }

        [Fact]
        public void AHandlerThatReturnsFalseStopsTheRead()
        {
            Assert.Throws<InvalidOperationException>(() => Read(CardFile.WriteDownloadFile(Card), p => false));
        }

        [Fact]
        public void TheThirdSectionMustBeTheApplicationIdentification()
        {
            var file = CardFile.WriteDownloadFile(Card, CardFile.ReadingOrder.Where(f => f.Key != TachoCardFiles.EF_Application_Identification));

            var ex = Assert.Throws<InvalidOperationException>(() => Read(file));
            Assert.StartsWith("Третий раздел файла", ex.Message);
        }

        [Fact]
        public void AFileOfAnotherCardTypeIsRefused()
        {
            var card = new Dictionary<ushort, byte[]>(Card);
            var application = (byte[])card[(ushort)TachoCardFiles.EF_Application_Identification].Clone();
            application[0] = 0x02;
            card[(ushort)TachoCardFiles.EF_Application_Identification] = application;

            var ex = Assert.Throws<InvalidOperationException>(() => Read(CardFile.WriteDownloadFile(card)));
            Assert.StartsWith("Тип загружаемых файлов", ex.Message);
        }

        [Fact]
        public void ATruncatedFileIsRefused()
        {
            var file = CardFile.WriteDownloadFile(Card);
            Assert.Throws<DDDFileReadingException>(() => Read(file.Take(2100).ToArray()));
        }
    }
}
