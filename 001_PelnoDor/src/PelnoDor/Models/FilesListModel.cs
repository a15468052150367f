/*
 * Builds the tree of drivers and their card files for the export view, filtered by a search text
 * and a date range, and publishes the checked files for export. A change of dates or search text,
 * or a files-updated or drivers-changed message, calls LoadFilesListAsync, which runs
 * LoadFilesList on a background task. A request that arrives during a load sets reloadRequired,
 * and one more load runs when the current one ends. LoadFilesList reads drivers from storage,
 * records the date span, builds a root node with driver and file children, and swaps the new list
 * in on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using PelnoDor.Infrastructure;
using PelnoDor.Services;
using PelnoDor.Repository;
using TorteVo.Client;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.IO;

namespace PelnoDor.Models
{
    /// <summary>
    /// NonShared means each import gets its own instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FilesListModel : NotificationObject
    {
        private readonly Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator;
        private readonly IConfigurationService configService;
        private readonly IStorageService storageService;
        private ObservableCollection<FilesListRootModel> filesList;
        private bool isLoading;
        private string searchRequest;
        /// <summary>
        /// Set when a load is requested while another is running, and read on the dispatcher when
        /// that load ends.
        /// </summary>
        private bool reloadRequired;
        private IMessageService messageService;
        private DateTime startDate;
        private DateTime finishDate;
        /// <summary>
        /// Earliest and latest reading dates, set by LoadFilesList over the drivers that pass the
        /// search and by ClearDates over all drivers; ClearDates uses them as the reset range.
        /// </summary>
        private DateTime minFileDate;
        private DateTime maxFileDate;

        [ImportingConstructor]
        public FilesListModel(Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator, IConfigurationService configService, IStorageService storageService, IMessageService messageService)
        {
            this.eventAggregator = eventAggregator;
            this.configService = configService;
            this.storageService = storageService;
            this.messageService = messageService;

            ExportCommand = new DelegateCommand(Export);
            // Resets the range to cover every driver's files and clears the search. The fields are
            // written directly so the setters' own reloads do not fire, then a single load is
            // started.
            ClearDates = new DelegateCommand(() => 
            { 
                var drivers=storageService.GetDrivers();
                if (drivers.Any())
                {
                    // Date drops the time of day, so the range covers whole days.
                    minFileDate = drivers.Min(d => d.Files.Min(f => f.ReadingDate)).Date;
                    maxFileDate = drivers.Max(d => d.Files.Max(f => f.ReadingDate)).Date;
                }
                else
                {
                    // With no drivers, both ends of the range become today.
                    maxFileDate = minFileDate = DateTime.Now.Date;
                }
                startDate = minFileDate;
                finishDate = maxFileDate;
                searchRequest = null;
                RaisePropertyChanged(() => StartDate);
                RaisePropertyChanged(() => FinishDate);
                RaisePropertyChanged(() => SearchRequest);
                LoadFilesListAsync();
            });

            TotalFilesLegend = new NotSelectableLegendModel { Description = "Всего файлов" };
            this.messageService.Published += Message_Published;

            // The first range ends now and starts ExportDefaultInterval earlier, so an interval of
            // 30 days shows the last 30 days. The fields are set directly, so only the explicit
            // load below runs.
            finishDate = DateTime.Now;
            startDate = finishDate - this.configService.ExportDefaultInterval;
            IsLoading = false;
            LoadFilesListAsync();
        }

        private void Message_Published(object obj)
        {
            // Both message types lead to the same reload, and any other message is ignored.
            if(!ReferenceEquals(obj as FilesUpdatedMessage, null))
            {
                LoadFilesListAsync();
            }
            if (!ReferenceEquals(obj as DriversChangedMessage, null))
            {
                LoadFilesListAsync();
            }
        }

        public void LoadFilesListAsync()
        {
            // Only one load runs at a time, and a request made meanwhile is remembered rather than
            // dropped.
            if (IsLoading)
            {
                reloadRequired = true;
                return;
            }
            reloadRequired = false;
            IsLoading = true;
            Task.Factory.StartNew(LoadFilesList);
        }

        protected void LoadFilesList()
        {
            var drivers = storageService.GetDrivers();
            // Case-insensitive substring match on driver name or card number, so "ab" matches a
            // name containing "AB". An empty or whitespace-only search keeps every driver.
            if (!string.IsNullOrWhiteSpace(searchRequest))
                drivers = drivers.Where(d => 
                    d.DriverName.IndexOf(searchRequest,StringComparison.OrdinalIgnoreCase) >= 0 || 
                    d.CardNumber.IndexOf(searchRequest, StringComparison.OrdinalIgnoreCase) >= 0);

            if (drivers.Any())
            {
                minFileDate = drivers.Min(d => d.Files.Min(f => f.ReadingDate)).Date;
                maxFileDate = drivers.Max(d => d.Files.Max(f => f.ReadingDate)).Date;
            }
            else
            {
                maxFileDate = minFileDate = DateTime.Now.Date;
            }

            // The one top-level node; every driver node is added under it.
            var root = new FilesListRootModel{ Name="Выбрать все"};

            foreach (var driverData in drivers)
            {
                // Only the dates are compared, so both ends include whole days: a range from the
                // 1st to the 3rd takes a file read late on the 3rd.
                IEnumerable<FileData> files = driverData.Files.Where(f => 
                    f.ReadingDate.Date >= startDate.Date &&
                    f.ReadingDate.Date <= ( finishDate.Date)
                    );
                // Drivers with no files in the range are left out of the tree.
                if (!files.Any())
                    continue;
                var driver = new FilesListDriverModel 
                { 
                    Name = string.Format("{0} ({1})", driverData.DriverName, driverData.CardNumber),
                    Parent = root
                };
                
                // Files are ordered by reading date, and the lazy query is turned into a
                // collection on the next line.
                var children = files.OrderBy(f => f.ReadingDate).Select(f => new FileModel
                {
                    Name = string.Format("{0} [{1}]", Path.GetFileName(f.DDDFileName), f.ReadingDate),
                    FileData = f,
                    Parent = driver
                });
                driver.Children = new ObservableCollection<FileModel>(children);
                root.Children.Add(driver);
            }
            root.IsSelected = true;
            // The new collection is built off the UI thread and swapped in whole, so the view
            // never sees a half-built tree.
            var tmpFilesList = new ObservableCollection<FilesListRootModel>();
            tmpFilesList.Add(root);
            DispatcherHelper.BeginInvoke(new Action(()=>
            {
                FilesList = tmpFilesList;
                // Counts the files under every driver in the new tree.
                TotalFilesLegend.Count = root.Children.Sum(d => d.Children.Count);
                IsLoading = false;
                // Handles requests that arrived during this load, so the latest dates and search
                // text always get a load of their own.
                if(reloadRequired)
                {
                    LoadFilesListAsync();
                }
            }));
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value)
                    return;
                isLoading = value;
                RaisePropertyChanged(()=>IsLoading);
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                if (startDate == value)
                    return;
                startDate = value;
                RaisePropertyChanged(() => StartDate);
                LoadFilesListAsync();
            }
        }

        public DateTime FinishDate
        {
            get { return finishDate; }
            set
            {
                if (finishDate == value)
                    return;
                finishDate = value;
                RaisePropertyChanged(() => FinishDate);
                LoadFilesListAsync();
            }
        }

        /// <summary>
        /// Unlike the date setters, this one raises no property change and only starts a reload.
        /// </summary>
        public string SearchRequest
        {
            get { return searchRequest; }
            set
            {
                if (searchRequest == value)
                    return;
                searchRequest = value;
                LoadFilesListAsync();
            }
        }

        public ObservableCollection<FilesListRootModel> FilesList
        {
            get
            {
                return filesList;
            }
            set
            {
                // Compares references; each load creates a new collection, so every finished load
                // raises the change.
                if (filesList == value)
                    return;

                filesList = value;
                RaisePropertyChanged(() => FilesList);
            }
        }

        public LegendModel TotalFilesLegend
        {
            get;
            private set;
        }

        public ICommand ExportCommand
        {
            get;set;
        }

        /// <summary>
        /// Reads the root at index 0, the only node LoadFilesList adds, and gathers checked files
        /// only from checked drivers. The list is published even when it is empty.
        /// </summary>
        private void Export()
        {
            var selectedFiles = new List<FileModel>();
            var drivers = FilesList[0].Children.Where(d => d.IsSelected).ToList();
            foreach (var driver in drivers)
            {
                selectedFiles.AddRange(driver.Children.Where(f => f.IsSelected));
            }
            eventAggregator.GetEvent<Infrastructure.ExportCardFileEvent>().Publish(selectedFiles);
        }

        public ICommand ClearDates
        {
            get;
            set;
        }
    }
}
