/*
 * Drives a dialog that finds stale driver data and files through the cleaning service, shows what
 * would be removed, and deletes it when the user confirms. The constructor starts the search at
 * once, and its continuation builds a text summary and turns on the clean and close flags.
 * Cleaning reuses the staleData object stored by the search, so the clean step depends on the
 * search having finished. Progress reports and faults from both background tasks go through
 * DispatcherHelper before they touch bound properties.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PelnoDor.Infrastructure;
using PelnoDor.Models;
using TorteVo;
using TorteVo.Client;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PelnoDor.Repository;

namespace PelnoDor.Dialogs
{
    [Export]
    public class DataCleaningViewModel : NotificationObject
    {
        private readonly IDataCleaningModelService dataCleaningService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Holds the search result; CleanStaleData passes it to the service and
        /// CleanStaleDataCompleted builds its report from it, so it must be set before cleaning
        /// starts.
        /// </summary>
        private StaleData staleData;

        [ImportingConstructor]
        public DataCleaningViewModel(IDataCleaningModelService dataCleaningService, IDialogService dialogService)
        {
            this.dataCleaningService = dataCleaningService;
            this.dialogService = dialogService;
            // Starting state: indeterminate progress, summary hidden, and both actions disabled
            // until the search finishes.
            Progress = ProgressState.CreateIndeterminate("Удаление старых данных");
            ShowSummary = Visibility.Collapsed;
            CanDoClose = false;
            CanDoClean = false;
            CleanStaleDataCommand = new DelegateCommand(CleanStaleData);
            CancelCommand = new DelegateCommand(() => this.dialogService.Close());
            // The continuation is not tied to the UI thread, which is why FindStaleDataCompleted
            // hands every property change to the dispatcher.
            dataCleaningService.FindStaleDataAsync(TaskProgressHandler).ContinueWith(FindStaleDataCompleted);
        }

        public ICommand CleanStaleDataCommand { get; private set; }

        public ICommand CancelCommand { get; set; }

        private void FindStaleDataCompleted(Task<StaleData> task)
        {
            if (task.Status == TaskStatus.Faulted)
            {
                HandleAsyncFault(task);
            }
            else
            {
                // The summary text is built on the continuation's thread, and only the property
                // assignments are dispatched.
                var summary = new StringBuilder();
                foreach (DriverData data in task.Result.Drivers)
                {
                    summary.AppendFormat("Будут удалены данные водителя {0}.\n", data.DriverName);
                }

                foreach (Tuple<DriverData, FileData> data in task.Result.Files)
                {
                    summary.AppendFormat("Будет удален файл: {0}.\n", Path.GetFileName(data.Item2.DDDFileName));
                }

                // Stored before the dispatched block runs, so a later clean works on exactly the
                // data that was listed.
                staleData = task.Result;
                DispatcherHelper.BeginInvoke(() =>
                {
                    Summary = summary.ToString();
                    ShowSummary = Visibility.Visible;
                    // Clean stays disabled when nothing was found, for example 0 drivers and 0
                    // files, while close is enabled in either case.
                    CanDoClean = staleData.Drivers.Count != 0 || staleData.Files.Count != 0;
                    CanDoClose = true;
                });
            }
        }

        private void CleanStaleData()
        {
            // Hides the old summary and disables both actions, so neither a second clean nor a
            // close can start while this task runs.
            ShowSummary = Visibility.Collapsed;
            CanDoClose = false;
            CanDoClean = false;
            dataCleaningService.CleanStaleDataAsync(staleData, TaskProgressHandler).ContinueWith(CleanStaleDataCompleted);
        }

        private void CleanStaleDataCompleted(Task task)
        {
            if (task.Status == TaskStatus.Faulted)
            {
                HandleAsyncFault(task);
            }
            else
            {
                // The report comes from the stored staleData, not from the task, and repeats the
                // drivers and files listed before cleaning in past tense.
                var summary = new StringBuilder();
                foreach (DriverData data in staleData.Drivers)
                {
                    summary.AppendFormat("Удалены данные водителя {0}\n", data.DriverName);
                }

                foreach (Tuple<DriverData, FileData> data in staleData.Files)
                {
                    summary.AppendFormat("Удален файл: {0}\n", Path.GetFileName(data.Item2.DDDFileName));
                }

                DispatcherHelper.BeginInvoke(() =>
                {
                    Summary = summary.ToString();
                    ShowSummary = Visibility.Visible;
                    // CanDoClean stays false after cleaning, so a second clean cannot be started
                    // from this dialog.
                    CanDoClose = true;
                });
            }
        }

        /// <summary>
        /// Passes the task's AggregateException to the shared handler on the UI thread.
        /// </summary>
        private static void HandleAsyncFault(Task task)
        {
            DispatcherHelper.BeginInvoke(() => ExceptionHandling.Handler(task.Exception));
        }

        /// <summary>
        /// Progress callback for both service calls; each report replaces Progress on the
        /// dispatcher.
        /// </summary>
        private void TaskProgressHandler(ProgressState progressInfo)
        {
            DispatcherHelper.BeginInvoke(() => Progress = progressInfo);
        }

        private ProgressState progress;
        public ProgressState Progress
        {
            get { return progress; }
            set
            {
                // Compares references, so a new ProgressState instance always raises a change,
                // even if its content matches the old one.
                if (ReferenceEquals(progress, value)) return;
                progress = value;
                RaisePropertyChanged(() => Progress);
            }
        }

        private bool canDoClean;
        public bool CanDoClean
        {
            get { return canDoClean; }
            set
            {
                if (canDoClean == value) return;
                canDoClean = value;
                RaisePropertyChanged(() => CanDoClean);
            }
        }

        private bool canDoClose;
        public bool CanDoClose
        {
            get { return canDoClose; }
            set
            {
                if (canDoClose == value) return;
                canDoClose = value;
                RaisePropertyChanged(() => CanDoClose);
            }
        }

        private Visibility showSummary;
        public Visibility ShowSummary
        {
            get { return showSummary; }
            set
            {
                if (showSummary == value) return;
                showSummary = value;
                RaisePropertyChanged(() => ShowSummary);
            }
        }

        private string summary;
        public string Summary
        {
            get { return summary; }
            set
            {
                if (summary == value) return;
                summary = value;
                RaisePropertyChanged(() => Summary);
            }
        }
    }
}
