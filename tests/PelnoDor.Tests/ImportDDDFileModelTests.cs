/*
 * Runs ImportDDDFileModel on a temp file against a recording storage and blocks for at most thirty
 * seconds until ImportCompleted or ImportFailed. A valid download file is stored once and ends
 * with the success message. A file that is not a download file, or a path with no file, fails with
 * a message starting with the import error text and stores nothing.
 */
using System;
using System.IO;
using System.Threading;
using EvvaZa.Services.Tests;
using PelnoDor.Models;
using Xunit;

namespace PelnoDor.Tests
{
    public class ImportDDDFileModelTests
    {
        static string Import(RecordingStorage storage, byte[] content, out ImportDDDFileModel model)
        {
            var fileName = Path.GetTempFileName();
            // Null content deletes the file GetTempFileName just created, so the model gets a path
            // that does not exist.
            if (content != null)
                File.WriteAllBytes(fileName, content);
            else
                File.Delete(fileName);
            string failure = null;
            var done = new ManualResetEventSlim();
            model = new ImportDDDFileModel(storage, DateTime.Now, fileName);
            model.ImportCompleted += done.Set;
            model.ImportFailed += message => { failure = message; done.Set(); };
            model.ImportAsync();
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            // Deleted only after the import has ended, so the model never loses its file
            // mid-import.
            File.Delete(fileName);
            return failure;
        }

        [Fact]
        public void ADownloadFileIsImported()
        {
            var storage = new RecordingStorage();
            ImportDDDFileModel model;

            Assert.Null(Import(storage, CardFile.WriteDownloadFile(CardFile.Load(CardFile.DataPath("driver-card.txt"))), out model));

            Assert.Equal("Импорт файла выполнен успешно.", model.ProgressMessage);
            Assert.Equal("RUD0000000123400", Assert.Single(storage.Added).Item2.CardPartition.Identification.CardNumber);
        }

        [Fact]
        public void AFileThatIsNotADownloadFileFails()
        {
            var storage = new RecordingStorage();
            ImportDDDFileModel model;

            var failure = Import(storage, System.Text.Encoding.ASCII.GetBytes("not a tachograph download file"), out model);

            Assert.StartsWith("Ошибка импорта.", failure);
            Assert.Empty(storage.Added);

            // A file that cannot be opened.
            Assert.StartsWith("Ошибка импорта.", Import(storage, null, out model));
            Assert.Empty(storage.Added);
        }
    }
}
