/*
 * Reads a tachograph driver card on a background task, copies its files into a temporary DDD file,
 * parses that file and passes the result to the storage service. ReadAsync starts DoWriteCard,
 * which calls ReadCard and then WriteDriverCard. Each card file goes through WriteCardFile or
 * WriteCardFileAndSign, and both report progress through OnFileRead. Progress, completion, failure
 * and change are announced by plain events that fire on the worker thread, while the public
 * properties hold the current message and percentage. Cancellation uses the shared token source,
 * checked before each file, and the Canceled flag, checked while parsing.
 */
namespace TorteVo.Client
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using TorteVo.Atlas;
    using TorteVo.Atlas.EF;
    using TorteVo.PCSC;
    using PelnoDor.Repository;
    using EvvaZa.Services;
    using EvvaZa.Services.ASN;
    using Microsoft.Practices.Prism.Events;

    [Export]
    public class CardReaderModel
    {
        #region Constants

        /// <summary>
        /// Number of OnFileRead calls in a full driver-card read: EF_ICC, EF_IC and the
        /// identification header, then 15 files in WriteDriverCard. The last file therefore lands
        /// exactly on UIConstans.MaxProgress.
        /// </summary>
        private const int fileCount = 18;

        #endregion Constants

        #region Members

        private readonly ASN_1_Converter converter;

        private readonly IStorageService storageService;

        public TachoCardReader Reader;

        #endregion Members

        /// <summary>
        /// These events and Changed are raised from the background task, so handlers run off the
        /// caller's thread.
        /// </summary>
        public event Action ProgressChanged;
        public event Action ReadCompleted;
        public event Action<string> ReadFailed;

        protected virtual void OnProgressChanged()
        {
            var handler = ProgressChanged;
            if (handler == null) return;
            handler();
        }

        protected virtual void OnReadCompleted()
        {
            var handler = ReadCompleted;
            if (handler == null) return;
            handler();
        }

        protected virtual void OnReadFailed(string message)
        {
            var handler = ReadFailed;
            if (handler == null) return;
            handler(message);
        }

        #region Constructor

        [ImportingConstructor]
        public CardReaderModel(TachoCardReader reader, IStorageService storageService, ASN_1_Converter converter)
        {
            Reader = reader;
            this.converter = converter;
            this.storageService = storageService;
        }

        #endregion

        #region Properties

        public string CardDescription { get; set; }
        public string ProgressMessage { get; set; }
        public int CurrentProgress { get; set; }

        public bool CancelEnabled { get; set; }
        public bool Completed { get; private set; }

        public string Holder { get; private set; }

        #endregion


        public event Action Changed;

        protected virtual void OnChanged()
        {
            var handler = Changed;
            if (handler == null) return;
            handler();
        }

        #region Methods

        CancellationTokenSource writeCt;
        /// <summary>
        /// Holds the continuation, not DoWriteCard itself, so waiting on it in Cancel also waits
        /// for DisposeWriteCard.
        /// </summary>
        Task writeTask;

        public string DDDFileName { get; private set; }

        public DateTime ReadTimeStamp;

        public void ReadAsync()
        {
            // Пока только одна задача записи
            writeCt = new CancellationTokenSource();
            // A model may read again after a cancelled read: the flag and the file count start anew.
            Canceled = false;
            curFileIndex = 0;

            // If the token is already cancelled before the task starts, DoWriteCard is skipped,
            // but the continuation still runs and marks the model Completed.
            writeTask = Task.Factory.StartNew(DoWriteCard, writeCt.Token)
                .ContinueWith(t => DisposeWriteCard(t));
        }

        private string typeOfTachographCard;

        /// <summary>
        /// Set by Cancel and read by ReaderProgressHandler and by the final message in DoWriteCard.
        /// </summary>
        public bool Canceled;

        private void DoWriteCard()
        {
            ReadTimeStamp = DateTime.Now;

            // The DDD data first goes to a fresh temp file, because DDDReader parses it from disk
            // afterwards.
            DDDFileName = Path.GetTempFileName();

            try
            {
                using (var writer = new DDDWriter(DDDFileName))
                {
                    // A false result means the token was cancelled before some file. Completion is
                    // reported without calling writer.Complete or storing anything.
                    if (!ReadCard(writer))
                    {
                        CurrentProgress = UIConstans.MaxProgress;
                        ProgressMessage = Canceled ? "Чтение карты отмено." : "Чтение карты выполнено.";
                        CancelEnabled = false;
                        Completed = true;

                        OnReadCompleted();
                        return;
                    }
                    writer.Complete();
                }

                // The using block above has already disposed the writer, so the file is complete
                // before it is reopened for parsing.
                using (var strm = File.OpenRead(DDDFileName))
                {
                    var dddReader = new DDDReader();
                    var dddData = dddReader.Read(strm, ReaderProgressHandler);

                    // The parsed data is stored only after the whole card was read and parsed
                    // without an exception.
                    storageService.AddDDD(ReadTimeStamp, DDDFileName, dddData);
                }

                CurrentProgress = UIConstans.MaxProgress;
                ProgressMessage = "Чтение карты завершено.";
                CancelEnabled = false;
                Completed = true;

                OnReadCompleted();
            }
            catch (InvalidOperationException ex)
            {
                ExceptionHandling.Log(ex);
                CancelEnabled = false;
                Completed = true;

                OnReadFailed("Ошибка чтения карты.\n" + ex.Message);
            }
            catch (CardReaderException ex)
            {
                ExceptionHandling.Log(ex);
                CancelEnabled = false;
                Completed = true;

                OnReadFailed("Ошибка чтения карты.\n" + ex.Message);
            }
            catch (Exception ex)
            {
                ExceptionHandling.Handler(ex);
            }
        }

        private void DisposeWriteCard(Task t)
        {
            // Runs after DoWriteCard whether it finished, failed or was skipped, so Completed is
            // always true when Changed fires.
            Completed = true;
            OnChanged();
        }

        private bool ReadCard(DDDWriter writer)
        {
            Completed = false;
            CancelEnabled = true;
            OnProgressChanged();

            // EF_ICC and EF_IC are read before the tachograph application is selected. Both count
            // toward progress.
            if (!WriteCardFile(writer, SmartCardFiles.EF_ICC)) return false;
            if (!WriteCardFile(writer, SmartCardFiles.EF_IC)) return false;

            // Progress is reported for the header, but the header is not written to the DDD file.
            OnFileRead(SmartCardFiles.EF_Application_Identification_Header);

            // Selecting the tachograph application must come before reading the identification
            // header. The card type taken from that header decides the branch below.
            Reader.SelectTachographApp();
            var idHeaderData = Reader.ReadFile(SmartCardFiles.EF_Application_Identification_Header, 0);
            var idHeader = new EF_Application_Identification_Header(idHeaderData, converter);

            typeOfTachographCard = idHeader.TypeOfTachographCard;

            var cardType = idHeader.TypeOfTachographCardId;

            switch (cardType)
            {
                case EquipmentType.DriverCard:
                    {
                        return WriteDriverCard(writer);
                    }
                default:
                    {
                        throw new InvalidOperationException(
                            "Неверный тип карты. Чтение поддерживается только для карт водителей.");
                    }
            }
        }

        /// <summary>
        /// Reads the identification and download files first to build CardDescription. It then
        /// writes the files in a fixed order, each with its signature except the two certificate
        /// files. Last, it writes the read time back to the card.
        /// </summary>
        private bool WriteDriverCard(DDDWriter writer)
        {
            var idDriverData = Reader.ReadFile(SmartCardFiles.EF_Identification_Driver, 0);
            var driverID = new EF_Identification_Driver(idDriverData, converter);

            var cardDownloadDriverData = Reader.ReadFile(SmartCardFiles.EF_Card_Download_Driver, 0);
            new EF_Card_Download(cardDownloadDriverData, converter);

            CardDescription = string.Format("{0} {1} {2}",
                driverID.CardIdentification.CardNumber,
                driverID.DriverCardHolderIdentification.CardHolderName.HolderSurname,
                driverID.DriverCardHolderIdentification.CardHolderName.HolderFirstNames);

            OnChanged();

            byte[] eFApplicationIdentificationDriver;

            // The bytes of this file are kept because its record counts set the sizes of the
            // variable-length files below.
            if (!WriteCardFileAndSign(writer, SmartCardFiles.EF_Application_Identification_Driver, out eFApplicationIdentificationDriver))
                return false;

            var eFApplicationIdentification = new EF_Application_Identification_Driver(eFApplicationIdentificationDriver, converter);

            if (!WriteCardFile(writer, SmartCardFiles.EF_Card_CertificateGOST)) return false;

            if (!WriteCardFileAndSign(writer, SmartCardFiles.EF_Key_Identificators)) return false;

            if (!WriteCardFile(writer, SmartCardFiles.EF_CA_CertificateGOST)) return false;

            if (!WriteCardFileAndSign(writer, SmartCardFiles.EF_Identification_Driver)) return false;

            if (!WriteCardFileAndSign(writer, SmartCardFiles.EF_Card_Download_Driver)) return false;

            if (!WriteCardFileAndSign(writer, SmartCardFiles.EF_Driving_Licence_Info)) return false;

            {
                // Size is 6 × NoOfEventsPerType × 24 bytes. For example, 12 events per type gives
                // 6 × 12 × 24 = 1728. Convert.ToUInt16 throws if the product exceeds 65535.
                var eventDataSize = 0x06 * eFApplicationIdentification.NoOfEventsPerType * 0x18;
                var SmartCardFiles_EF_Events_Data = SmartCardFiles.EF_Events_Data;
                SmartCardFiles_EF_Events_Data.Size = Convert.ToUInt16(eventDataSize);
                if (!WriteCardFileAndSign(writer, SmartCardFiles_EF_Events_Data))
                    return false;
            }

            {
                // Size is 2 × NoOfFaultsPerType × 24 bytes. For example, 24 faults per type gives
                // 1152.
                var faultDataSize = 0x02 * eFApplicationIdentification.NoOfFaultsPerType * 0x18;
                var SmartCardFiles_EF_Faults_Data = SmartCardFiles.EF_Faults_Data;
                SmartCardFiles_EF_Faults_Data.Size = Convert.ToUInt16(faultDataSize);
                if (!WriteCardFileAndSign(writer, SmartCardFiles_EF_Faults_Data))
                    return false;
            }

            {
                // Size is the activity structure length plus 4 bytes. For example, 13776 gives
                // 13780.
                var activityStructureLength = 0x04 + eFApplicationIdentification.ActivityStructureLength;
                var SmartCardFiles_EF_Driver_Activity_Data = SmartCardFiles.EF_Driver_Activity_Data;
                SmartCardFiles_EF_Driver_Activity_Data.Size = Convert.ToUInt16(activityStructureLength);
                if (!WriteCardFileAndSign(writer, SmartCardFiles_EF_Driver_Activity_Data))
                    return false;
            }

            {
                // Size is 2 bytes plus 31 bytes per vehicle record. For example, 84 records give 2
                // + 84 × 31 = 2606.
                var eF_Vehicles_UsedDataSize = 0x02 + eFApplicationIdentification.NoOfCardVehicleRecords * 0x1F;
                var SmartCardFiles_EF_Vehicles_Used = SmartCardFiles.EF_Vehicles_Used;
                SmartCardFiles_EF_Vehicles_Used.Size = Convert.ToUInt16(eF_Vehicles_UsedDataSize);
                if (!WriteCardFileAndSign(writer, SmartCardFiles_EF_Vehicles_Used))
                    return false;
            }

            {
                // Size is 1 byte plus 10 bytes per place record. For example, 112 records give
                // 1121.
                var EF_PlacesDataSize = 0x01 + eFApplicationIdentification.NoOfCardPlaceRecords * 0x0A;
                var SmartCardFiles_EF_Places = SmartCardFiles.EF_Places;
                SmartCardFiles_EF_Places.Size = Convert.ToUInt16(EF_PlacesDataSize);
                if (!WriteCardFileAndSign(writer, SmartCardFiles_EF_Places))
                    return false;
            }

            //EF_Current_Usage
            if (!WriteCardFileAndSign(writer, SmartCardFiles.EF_Current_Usage))
                return false;

            //EF_Control_Activity_Data
            if (!WriteCardFileAndSign(writer, SmartCardFiles.EF_Control_Activity_Data))
                return false;

            //EF_Specific_Conditions
            if (!WriteCardFileAndSign(writer, SmartCardFiles.EF_Driver_Specific_Conditions))
                return false;

            // This runs only after every file above was read, so a cancelled read leaves the
            // card's download date unchanged.
            var curDate = converter.FromTimeReal(ReadTimeStamp.ToUniversalTime());
            Reader.UpdateFile(SmartCardFiles.EF_Card_Download_Driver, curDate, recordNumber: 0);

            return true;
        }

        private bool WriteCardFile(DDDWriter writer, SmartCardFileInfo sCardFile)
        {
            byte[] fileData = null;
            return WriteCardFile(writer, sCardFile, out fileData);
        }

        private bool WriteCardFile(DDDWriter writer, SmartCardFileInfo sCardFile, out byte[] fileData)
        {
            // Cancellation is checked only here, before each file. A file read already in progress
            // is not interrupted.
            if (writeCt.IsCancellationRequested)
            {
                fileData = null;
                return false;
            }

            OnFileRead(sCardFile);

            fileData = Reader.ReadFile(sCardFile, 0);

            // The file content is written with tags. WriteCardFileAndSign then appends the
            // signature without tags directly after it.
            writer.Write(sCardFile, fileData, addTags: true);
            return true;
        }

        private bool WriteCardFileAndSign(DDDWriter writer, SmartCardFileInfo sCardFile)
        {
            byte[] fileData = null;
            return WriteCardFileAndSign(writer, sCardFile, out fileData);
        }

        private bool WriteCardFileAndSign(DDDWriter writer, SmartCardFileInfo sCardFile, out byte[] fileData)
        {
            if (!WriteCardFile(writer, sCardFile, out fileData))
            {
                // This is reached only on cancellation, and WriteCardFile has already set fileData
                // to null there.
                fileData = null;
                return false;
            }

            var signature = Reader.ReadFileSign(sCardFile);

            writer.Write(sCardFile, signature, addTags: false);

            return true;
        }

        private void OnFileRead(SmartCardFileInfo sCardFile)
        {
            ProgressMessage = string.Format("Чтение файла карты {0} ...", sCardFile.Name);
            // Integer progress: the index is multiplied before dividing, so if MaxProgress is 100,
            // the 9th file gives 9 × 100 / 18 = 50.
            CurrentProgress = Convert.ToInt32((++curFileIndex) * UIConstans.MaxProgress / fileCount);
            OnProgressChanged();
        }

        internal void CancelAsync()
        {
            CancelEnabled = false;
            ProgressMessage = "Отмена импорта файла.";
            OnProgressChanged();

            // Cancel runs on a pool thread because it waits for the read task. CancelAsync itself
            // returns at once after updating the message.
            Task.Factory.StartNew(() => Cancel());
        }

        public void Cancel()
        {
            // Repeated calls do nothing. When no read is running, only the flag is set, which
            // makes the next parse callback return false.
            if (Canceled) return;
            Canceled = true;
            if (writeTask == null || writeTask.IsCompleted) return;
            writeCt.Cancel();
            // Blocks until DoWriteCard has stopped at its next file boundary and DisposeWriteCard
            // has run.
            writeTask.Wait();
        }

        private int curFileIndex = 0;

        /// <summary>
        /// Callback for DDDReader while it parses the temp file. Once Canceled is set, it returns
        /// false instead of reporting progress.
        /// </summary>
        private bool ReaderProgressHandler(ProgressInfo progressInfo)
        {
            if (Canceled)
                return false;

            ProgressMessage = string.Format("Обработка раздела {0} ...", progressInfo.Message);
            // Scales the reader's own progress range onto 0..MaxProgress. For example, 3 of 4 with
            // MaxProgress 100 gives 75.
            CurrentProgress = Convert.ToInt32(progressInfo.CurProgress * UIConstans.MaxProgress / progressInfo.MaxProgress);
            OnProgressChanged();
            return true;
        }
        #endregion
    }
}
