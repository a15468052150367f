/*
 * Runs SelectCardModel and CardReaderModel against TachoCardReader on an opened user-scope PC/SC
 * context, where the card's content is read from the file named in WINSCARD_STANDIN_CARD. The
 * constructor gives every test a fresh copy of the test card, a new context and a new reader.
 * Dispose disconnects, disposes the context, clears the variable and deletes the copy, so a test
 * that edits the card or clears the variable affects only itself. Verify and Read turn the models'
 * callbacks and events into blocking calls with timeouts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvvaZa.Services;
using EvvaZa.Services.ASN;
using EvvaZa.Services.Tests;
using PelnoDor.Models;
using TorteVo;
using TorteVo.Client;
using TorteVo.PCSC;
using Xunit;

namespace PelnoDor.Tests
{
    /// <summary>
    /// The card code against the card reader stand-in (stubs/winscard): the card in its reader is
    /// a copy of tests/data/driver-card.txt, named by WINSCARD_STANDIN_CARD.
    /// </summary>
    public class CardReaderTests : IDisposable
    {
        /// <summary>
        /// Same encoding as the converter App exports; it is used both by the reader model and to
        /// decode the download time stamp.
        /// </summary>
        static readonly ASN_1_Converter Converter = new ASN_1_Converter(Encoding.GetEncoding(28595));
        readonly string cardFile = Path.GetTempFileName();
        readonly SCardContext context = new SCardContext();
        readonly TachoCardReader reader;

        public CardReaderTests()
        {
            File.Copy(CardFile.DataPath("driver-card.txt"), cardFile, true);
            // The variable is process-wide, which is why Dispose sets it back to null.
            Environment.SetEnvironmentVariable("WINSCARD_STANDIN_CARD", cardFile);
            context.Open(ContextScope.User);
            reader = new TachoCardReader(context);
        }

        public void Dispose()
        {
            reader.Disconnect();
            context.Dispose();
            Environment.SetEnvironmentVariable("WINSCARD_STANDIN_CARD", null);
            File.Delete(cardFile);
        }

        static bool Verify(SelectCardModel model, string pin)
        {
            model.Pin = pin;
            var result = new TaskCompletionSource<bool>();
            // Status messages are ignored; the ten-second wait makes a callback that never comes
            // fail the test instead of hanging it.
            model.BeginVerify(message => { }, verified => result.SetResult(verified));
            Assert.True(result.Task.Wait(TimeSpan.FromSeconds(10)));
            return result.Task.Result;
        }

        static string Read(CardReaderModel model, Action onProgress = null, ManualResetEventSlim started = null)
        {
            string failure = null;
            var done = new ManualResetEventSlim();
            model.ReadCompleted += done.Set;
            // Both ends of a read release the wait; a null return means no failure message was
            // recorded.
            model.ReadFailed += message => { failure = message; done.Set(); };
            if (onProgress != null)
                model.ProgressChanged += onProgress;
            model.ReadAsync();
            // Set only after ReadAsync has returned, so a progress handler waiting on it cannot
            // act before then.
            if (started != null)
                started.Set();
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            return failure;
        }

        CardReaderModel VerifiedCardReaderModel(RecordingStorage storage)
        {
            var select = new SelectCardModel(reader);
            // PIN 1234 is the one the test card accepts, as the selection test shows.
            Assert.True(Verify(select, "1234"));
            select.Close();
            return new CardReaderModel(reader, storage, Converter);
        }

        [Fact]
        public void TheReaderWithACardIsPickedAndThePinIsChecked()
        {
            var model = new SelectCardModel(reader);
            try
            {
                Assert.Equal(new[] { "PelnoDor Stand-in Reader 0" }, model.Readers);
                Assert.Equal(0, model.SelectedReaderIndex);
                Assert.Equal("Введите PIN код", model.Status);
                Assert.False(model.ReadyToVerify);

                Assert.False(Verify(model, "0000"));
                Assert.StartsWith("Ошибка:", model.Status);
                Assert.Contains("Осталось попыток: 2", model.Status);

                Assert.True(Verify(model, "1234"));
            }
            finally
            {
                model.Close();
            }
        }

        [Fact]
        public void AnEmptyReaderHasNoCard()
        {
            // Cleared after the constructor copied the card, so the reader is seen without a card;
            // Dispose clears it again.
            Environment.SetEnvironmentVariable("WINSCARD_STANDIN_CARD", null);
            var model = new SelectCardModel(reader);
            try
            {
                model.SelectedReaderIndex = 0;
                Assert.Equal("Карта не найдена.", model.Status);
                Assert.False(model.ReadyToGetPin);
            }
            finally
            {
                model.Close();
            }
        }

        [Fact]
        public void ADriverCardIsReadStoredAndStamped()
        {
            var storage = new RecordingStorage();
            var model = VerifiedCardReaderModel(storage);

            Assert.Null(Read(model));

            Assert.Equal("RUD0000000123400 ИВАНОВ ИВАН ИВАНОВИЧ", model.CardDescription);
            var added = Assert.Single(storage.Added);
            Assert.Equal("RUD0000000123400", added.Item2.CardPartition.Identification.CardNumber);
            using (var file = File.OpenRead(added.Item1))
                Assert.Equal("ИВАНОВ", new DDDReader().Read(file, p => true).CardPartition.Identification.HolderSurname);
            File.Delete(added.Item1);

            // The read stamps EF_Card_Download_Driver on the card; decoded as a TimeReal from
            // offset 0, the stamp must lie within one second of ReadTimeStamp in UTC.
            var stamp = CardFile.Load(cardFile)[(ushort)EvvaZa.Services.TachoCardFiles.EF_Card_Download_Driver];
            var readTime = model.ReadTimeStamp.ToUniversalTime();
            Assert.InRange(Converter.ToTimeReal(stamp, 0), readTime.AddSeconds(-1), readTime.AddSeconds(1));
        }

        [Fact]
        public void OnlyDriverCardsAreRead()
        {
            // Each line beginning "0501 01" gets "0501 02" in its place with the rest kept; the
            // read must then fail with the wrong card type message and store nothing.
            var lines = File.ReadAllLines(cardFile).Select(l => l.StartsWith("0501 01") ? "0501 02" + l.Substring(7) : l);
            File.WriteAllLines(cardFile, lines);
            var storage = new RecordingStorage();

            var failure = Read(VerifiedCardReaderModel(storage));

            Assert.Contains("Неверный тип карты", failure);
            Assert.Empty(storage.Added);
        }

        [Fact]
        public void ACancelledReadStoresNothing()
        {
            var storage = new RecordingStorage();
            var model = VerifiedCardReaderModel(storage);
            var cancelling = false;
            var started = new ManualResetEventSlim();

            // Cancel waits for the read, so it runs on a thread of its own once ReadAsync returned.
            Assert.Null(Read(model, () =>
            {
                // Acts once, the first time progress reaches 30; the flag keeps later progress
                // events from starting a second cancel.
                if (cancelling || model.CurrentProgress < 30)
                    return;
                cancelling = true;
                started.Wait();
                new Thread(model.Cancel).Start();
                // Holds the read inside this progress event until the model reports Canceled, then
                // for 100 ms more.
                SpinWait.SpinUntil(() => model.Canceled);
                Thread.Sleep(100);
            }, started));

            // Read returned null, so the cancelled read ended without a failure message, and
            // storage received nothing.
            Assert.Equal("Чтение карты отмено.", model.ProgressMessage);
            Assert.Empty(storage.Added);

            // The same model reads the card again to the end.
            Assert.Null(Read(model));
            Assert.Equal("Чтение карты завершено.", model.ProgressMessage);
            var added = Assert.Single(storage.Added);
            Assert.Equal("RUD0000000123400", added.Item2.CardPartition.Identification.CardNumber);
            File.Delete(added.Item1);
        }
    }
}
