/*
 * Imports one DDD file in the background. ImportAsync runs Import on a pool task, which opens the
 * file and parses it with DDDReader, reporting progress through ReaderProgressHandler. It then
 * hands the parsed data, read date and file name to the storage service. Listeners read
 * CurrentProgress, ProgressMessage, CancelEnabled and Completed when ProgressChanged,
 * ImportCompleted or ImportFailed fire. Cancellation sets Canceled, which the progress callback
 * checks, and waits for the task.
 */
using System;
using System.Threading.Tasks;
using EvvaZa.Services;
using EvvaZa.Services.EF;
using PelnoDor.Repository;
using TorteVo;
using TorteVo.Client;
using System.IO;

namespace PelnoDor.Models
{
    public class ImportDDDFileModel
    {
        public event Action ProgressChanged;
        public event Action ImportCompleted;
        public event Action<string> ImportFailed;
        private readonly IStorageService storageService;
        private Task task;
        private DateTime readDate;

        public string FileName
        {
            get;
            set;
        }

        public bool Canceled
        {
            get;
            set;
        }

        public bool Completed
        {
            get;
            private set;
        }

        public int CurrentProgress
        {
            get;
            set;
        }

        public string ProgressMessage
        {
            get;
            set;
        }

        public bool CancelEnabled
        {
            get;
            set;
        }

        public ImportDDDFileModel(IStorageService storageService, DateTime readDate, string fileName)
        {
            this.storageService = storageService;
            this.readDate = readDate;
            FileName = fileName;
        }

        protected virtual void OnProgressChanged()
        {
            var handler = ProgressChanged;
            if (ReferenceEquals(handler, null)) return;
            handler();
        }

        protected virtual void OnImportCompleted()
        {
            var handler = ImportCompleted;
            if (ReferenceEquals(handler, null)) return;
            handler();
        }

        protected virtual void OnImportFailed(string message)
        {
            var handler = ImportFailed;
            if (ReferenceEquals(handler, null)) return;
            handler(message);
        }

        public void Dispose()
        {
            if (!ReferenceEquals(task, null))
            {
                task.Dispose();
            }
        }

        public void ImportAsync()
        {
            // The continuation runs however Import ends and raises ProgressChanged once more. The
            // task field holds this continuation, so Cancel and Dispose act on it rather than on
            // Import itself.
            task = Task.Factory.StartNew(Import).ContinueWith(t => ImportFinished(t));
        }

        private void Import()
        {
            Completed = false;
            CancelEnabled = true;
            OnProgressChanged();

            try
            {
                using (var file = File.OpenRead(FileName))
                {
                    var parser = new DDDReader();
                    var dddFileData = parser.Read(file, ReaderProgressHandler);
                    storageService.AddDDD(readDate, FileName, dddFileData);
                }
            }
            catch (InvalidOperationException e)
            {
                ExceptionHandling.Log(e);
                CancelEnabled = false;
                Completed = true;
                OnImportFailed("Ошибка импорта.\n"+e.Message);
                return;
            }
            catch (EvvaZa.Services.TachoCardReaderException)
            {
                CancelEnabled = false;
                Completed = true;
                CurrentProgress = UIConstans.MaxProgress;
                ProgressMessage = "Импорт файла отменен.";
                OnImportCompleted();
                return;
            }
            catch (Exception e)
            {
                CancelEnabled = false;
                Completed = true;
                OnImportFailed("Ошибка импорта.\n" + e.Message);
                ExceptionHandling.Handler(e);
                return;
            }
            CurrentProgress = UIConstans.MaxProgress;
            // Canceled is checked again here, because it can be set after the last progress
            // callback while parsing or storing still ends normally.
            ProgressMessage = this.Canceled ? "Импорт файла отменен." : "Импорт файла выполнен успешно.";
            CancelEnabled = false;
            Completed = true;
            OnImportCompleted();
        }

        private bool ReaderProgressHandler(ProgressInfo progressInfo)
        {
            // Once Canceled is set, returns false to the reader without touching the progress
            // fields.
            if (Canceled)
                return false;
            ProgressMessage = string.Format("Обработка раздела {0} ...", progressInfo.Message);
            // Scales reader progress to 0..MaxProgress. For example, section 3 of 12 with a
            // MaxProgress of 100 gives 3*100/12 = 25.
            CurrentProgress = Convert.ToInt32(progressInfo.CurProgress * UIConstans.MaxProgress / progressInfo.MaxProgress);
            OnProgressChanged();
            return true;
        }

        private void ImportFinished(Task t)
        {
            Completed = true;
            OnProgressChanged();
        }

        /// <summary>
        /// Clears CancelEnabled and shows a cancelling message at once. It then runs Cancel on
        /// another task, so the caller is not blocked while Cancel waits for the import.
        /// </summary>
        internal void CancelAsync()
        {
            CancelEnabled = false;
            ProgressMessage = "Отмена импорта файла.";
            OnProgressChanged();
            Task.Factory.StartNew(() => Cancel());
        }

        public void Cancel()
        {
            // Repeated calls return at once, so only the first sets Canceled and waits for a
            // running task.
            if (Canceled) return;
            Canceled = true;
            if (!ReferenceEquals(task, null) && !task.IsCompleted)
            {
                task.Wait();
            }
        }
    }
}
