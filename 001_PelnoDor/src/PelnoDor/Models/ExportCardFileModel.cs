/*
 * Copies selected card files, each with its log file, from the configured data directory into an
 * export folder on a background task and reports progress through events. ExportAsync starts
 * Export on a task. After each file, Export updates CurrentProgress and ProgressMessage and raises
 * ProgressChanged, then it ends with ExportCompleted or ExportFailed. Cancelling sets the shared
 * Canceled flag, which the loop checks only after a file is done, and Cancel blocks until the task
 * ends. All events are raised on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using TorteVo;
using TorteVo.Client;
using PelnoDor.Services;

namespace PelnoDor.Models
{
    public class ExportCardFileModel
    {
        /// <summary>
        /// The running export; kept so Cancel can wait for it and Dispose can release it. It stays
        /// null until ExportAsync runs.
        /// </summary>
        private Task task;

        public event Action ProgressChanged;
        public event Action ExportCompleted;
        public event Action<string> ExportFailed;

        public string ExportPath { get; set; }

        public bool Canceled { get; set; }

        public bool Completed { get; private set; }

        public int CurrentProgress { get; set; }

        public string ProgressMessage { get; set; }

        public bool CancelEnabled { get; set; }

        /// <summary>
        /// A copy of the sequence the caller passed, so later changes to the caller's collection do
        /// not affect the export.
        /// </summary>
        List<FileModel> files;

        IConfigurationService configService;

        public ExportCardFileModel(IConfigurationService configService, string exportPath, IEnumerable<FileModel> files)
        {
            this.configService = configService;
            ExportPath = exportPath;
            this.files = new List<FileModel>(files);
        }

        protected virtual void OnProgressChanged()
        {
            var handler = ProgressChanged;
            if (ReferenceEquals(handler, null)) return;
            handler();
        }

        protected virtual void OnExportCompleted()
        {
            var handler = ExportCompleted;
            if (ReferenceEquals(handler, null)) return;
            handler();
        }

        protected virtual void OnExportFailed(string message)
        {
            var handler = ExportFailed;
            if (ReferenceEquals(handler, null)) return;
            handler(message);
        }

        public void Dispose()
        {
            if (!ReferenceEquals(task, null))
                task.Dispose();
        }

        public void ExportAsync()
        {
            task = Task.Factory.StartNew(Export);
        }

        void Export()
        {
            Completed = false;
            CancelEnabled = true;
            OnProgressChanged();
            try
            {
                int step = 1;
                foreach (FileModel fileModel in files)
                {
                    // Both copies overwrite files of the same name in the target folder, and the
                    // names are taken from FileData as they are.
                    File.Copy(Path.Combine(configService.DataDir, fileModel.FileData.DDDFileName), Path.Combine(ExportPath, fileModel.FileData.DDDFileName), true);
                    File.Copy(Path.Combine(configService.DataDir, fileModel.FileData.LogFileName), Path.Combine(ExportPath, fileModel.FileData.LogFileName), true);
                    ProgressMessage = String.Format("Обработка файла {0} ...", fileModel.Name);
                    // The count of finished files scaled to MaxProgress, using integer arithmetic;
                    // with 4 files and a MaxProgress of 100 the steps are 25, 50, 75, 100. An
                    // empty list skips the loop, so this division is never reached.
                    CurrentProgress = Convert.ToInt32((step++) * UIConstans.MaxProgress / files.Count());
                    OnProgressChanged();
                    // Checked only after a file and its log are copied, so a cancel takes effect
                    // before the next file, not in the middle of one.
                    if (Canceled)
                    {
                        break;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException is only logged, while any other exception is also
                // passed to the general handler after ExportFailed is raised.
                ExceptionHandling.Log(ex);
                CancelEnabled = false;
                Completed = true;
                OnExportFailed("Ошибка экспорта файлов.\n" + ex.Message);
                return;
            }
            catch (Exception ex)
            {
                CancelEnabled = false;
                Completed = true;
                OnExportFailed("Ошибка экспорта файлов.\n" + ex.Message);
                ExceptionHandling.Handler(ex);
                return;
            }
            // Reached on normal end or cancel, so progress always shows full here.
            CurrentProgress = UIConstans.MaxProgress;
            // The final message tells a cancelled run apart from a finished one.
            ProgressMessage = Canceled ? "Экспорт отменен." : "Экспорт выполнен успешно.";
            CancelEnabled = false;
            Completed = true;
            OnExportCompleted();
        }
        /// <summary>
        /// Updates the UI state at once and waits for the export on another task, so the caller is
        /// not blocked.
        /// </summary>
        internal void CancelAsync()
        {
            CancelEnabled = false;
            ProgressMessage = "Отмена экспорта файла.";
            OnProgressChanged();

            Task.Factory.StartNew(() =>
            {
                Cancel();
            });
        }

        public void Cancel()
        {
            // Repeated calls return at once.
            if (Canceled) return;
            Canceled = true;
            // Blocks the calling thread until the loop sees Canceled and finishes the file it is
            // on.
            if (!ReferenceEquals(task, null) && !task.IsCompleted)
                task.Wait();
        }
    }
}
