/*
 * Tests DDDReader on a company card file built in memory from sections and on a download file
 * written from the driver card test data, then round-trips both results through XmlSerializerEx.
 * The company file checks three things: the card type comes from the identification section, a
 * signature section is passed over without a warning, and an unknown section and a repeated
 * section each add one warning while the other sections are still read.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EvvaZa.Services;
using EvvaZa.Services.EF;
using EvvaZa.Services.Utility;
using Xunit;

namespace EvvaZa.Services.Tests
{
    public class SectionReaderTests
    {
        /// <summary>
        /// Header layout: a two-byte id and a two-byte length, both high byte first, with the
        /// appendix byte between them; for id 0x050D and the 48 bytes of CompanyActivity the header
        /// is 05 0D 00 00 30.
        /// </summary>
        static byte[] Section(ushort id, byte appendix, params byte[] data)
        {
            return new byte[] { (byte)(id >> 8), (byte)id, appendix, (byte)(data.Length >> 8), (byte)data.Length }.Concat(data).ToArray();
        }

        static byte[] CompanyActivity()
        {
            var record = new byte[46];
            record[0] = 0x02;                              // ControlType
            record[5] = 0x01;                              // CardType
            "RUD0000000123400".Select((c, i) => record[7 + i] = (byte)c).ToArray();
            // The ToArray on the line above forces the lazy Select to run, which is what writes
            // the card number characters into the record from offset 7; the record is returned
            // after two zero bytes.
            return new byte[] { 0x00, 0x00 }.Concat(record).ToArray();
        }

        static byte[] CompanyCardFile()
        {
            // Data 04 00 01 00 05 gives card type 4 and five control activity records, as the test
            // asserts.
            return Section(0x0501, 0x00, 0x04, 0x00, 0x01, 0x00, 0x05)     // company card, 5 control records
                .Concat(Section(0x0501, 0x01, new byte[64]))              // its signature, skipped
                .Concat(Section(0x050D, 0x00, CompanyActivity()))
                .Concat(Section(0x0599, 0x00, 0x01, 0x02))                // no reader for this one
                .Concat(Section(0x050D, 0x00, CompanyActivity()))         // repeated
                .ToArray();
        }

        [Fact]
        public void CompanyCardSectionsReadWithWarningsForTheOnesSkipped()
        {
            var desc = new DDDFileDescription();
            var sections = 0;

            var data = new DDDReader().Read(new MemoryStream(CompanyCardFile()), desc, () => sections++);

            // Every one of the five sections reports progress, the skipped, unknown and duplicate
            // ones included.
            Assert.Equal(5, sections);
            Assert.Equal(4, desc.TypeOfTachographCardId);
            Assert.Equal("Карта предприятия", desc.TypeOfTachographCard);
            var identification = Assert.Single(data.EFList.OfType<EF_Application_Identification>());
            Assert.Equal(5, ((EF_Application_Identification_Company)identification.Application_Identification).NoOfControlActivityRecords);
            var activity = Assert.Single(data.EFList.OfType<EF_Company_Activity_Data>());
            Assert.Equal("RUD0000000123400", Assert.Single(activity.CompanyActivityRecords).CardNumber);
            Assert.Equal(2, data.WarningList.Count);
            Assert.StartsWith("Не найден обработчик раздела", data.WarningList[0]);
            Assert.StartsWith("Дублирование раздела", data.WarningList[1]);
        }

        [Fact]
        public void ParsedDataIsSavedAsXml()
        {
            var fileName = Path.GetTempFileName();
            try
            {
                var card = new DDDReader().Read(new MemoryStream(CardFile.WriteDownloadFile(CardFile.Load(CardFile.DataPath("driver-card.txt")))), p => true);
                XmlSerializerEx.Serialize(card, fileName);
                var back = XmlSerializerEx.DeserializeNew<DDDFileData>(fileName).CardPartition;
                Assert.Equal("RUD0000000123400", back.Identification.CardNumber);
                Assert.Equal(TimeSpan.FromHours(8), back.Driver_Activity_Data.CardActivityDailyRecords[0].ActivityChangeInfo[1].TimeOfChange);

                // Read must also accept a null progress callback.
                var sections = new DDDReader().Read(new MemoryStream(CompanyCardFile()), new DDDFileDescription(), null);
                XmlSerializerEx.Serialize(sections, fileName);
                var company = XmlSerializerEx.DeserializeNew<DFTachograph>(fileName);
                Assert.Equal("RUD0000000123400", company.EFList.OfType<EF_Company_Activity_Data>().Single().CompanyActivityRecords[0].CardNumber);
                Assert.Equal(2, company.WarningList.Count);

                // By its runtime type, into a document that another writer is writing.
                var xml = new StringBuilder();
                using (var writer = XmlWriter.Create(xml))
                {
                    writer.WriteStartElement("Files");
                    XmlSerializerEx.Serialize((object)sections, writer);
                    writer.WriteEndElement();
                }
                Assert.Contains("RUD0000000123400", xml.ToString());
            }
            finally
            {
                // GetTempFileName already created the file, so it is removed even when an
                // assertion fails.
                File.Delete(fileName);
            }
        }
    }
}
