/*
 * Backs the drivers grid by loading every driver from storage on a worker thread and turning each
 * one into a row on the UI thread. Each row is flagged against the current time with card-expiry
 * and reading states, and coloured by the first legend whose state it carries. The legends count
 * their drivers and act as an OR filter, and the filtered rows are sorted by the single active
 * column header. The full list is rebuilt on DriversChangedMessage, while NowChanged only
 * re-evaluates the drivers already loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Microsoft.Practices.Prism.ViewModel;
using PelnoDor.Infrastructure;
using PelnoDor.Repository;
using PelnoDor.Services;

namespace PelnoDor.Models
{
    /// <summary>
    /// View model for the drivers list: sortable columns, a row per driver with its card states
    /// and colour, and a legend per state whose selection filters the rows. It reloads on
    /// DriversChangedMessage and recomputes the states when the date turns.
    /// </summary>
    [Export(typeof(DriverListModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DriverListModel : NotificationObject
    {
        private readonly IConfigurationService configService;
        private readonly IStorageService storageService;
        private readonly INowService nowService;
        /// <summary>
        /// Holds every row built by the last Show, before filtering; ApplyFilter always derives the
        /// visible list from it.
        /// </summary>
        private List<DriverModel> drivers = new List<DriverModel>();
        private ObservableCollection<DriverModel> driversList;
        /// <summary>
        /// Only one header sorts at a time; the others are set to None when it changes.
        /// </summary>
        private ColumnHeader currentSortHeader;
        private bool isLoading;

        [ImportingConstructor]
        public DriverListModel(IConfigurationService configService, IStorageService storageService, IMessageService messageService, INowService nowService)
        {
            this.configService = configService;
            this.storageService = storageService;
            this.nowService = nowService;

            FillInHeaders();
            // The order of the legends matters: CreateDriver colours a row by the first legend
            // that matches it, so expiry beats overdue reading, and overdue reading beats due
            // reading.
            Legends = new ObservableCollection<LegendModel>(new[]
            {
                CreateLegend(DriverModelState.CardExpiration, "Истекает срок действия карты", configService.CardExpirationColor),
                CreateLegend(DriverModelState.CardOverdueReading, "Просрочено считывание карты", configService.OverdueReadingCardsColor),
                CreateLegend(DriverModelState.CardDueReading, "Подходит срок считывания карты", configService.DueReadingCardsColor)
            });
            messageService.Published += message =>
            {
                if (message is DriversChangedMessage)
                    LoadDriversAsync();
            };
            // This only rebuilds the rows from data already loaded, with the new time, without
            // going back to storage; it is marshalled because the event may come from another
            // thread.
            nowService.NowChanged += () => DispatcherHelper.BeginInvoke(() => Show(drivers.Select(d => d.Data)));
            LoadDriversAsync();
        }

        private void FillInHeaders()
        {
            NameHeader = new ColumnHeader(this, "Водитель",
                    (x, y) => string.Compare(x.Name, y.Name, StringComparison.CurrentCulture), 120, 350);
            // Card numbers are compared ordinally, not by culture or as numbers, so "10" sorts
            // before "9".
            CardNumberHeader = new ColumnHeader(this, "Номер карты",
                    (x, y) => string.CompareOrdinal(x.CardNumber, y.CardNumber), 100, 350);
            CardExpirationHeader = new ColumnHeader(this, "Карта действительна до",
                    (x, y) => x.CardExpirationDate.CompareTo(y.CardExpirationDate), 100, 350);
            LastReadingHeader = new ColumnHeader(this, "Последнее считывание",
                    (x, y) => x.LastReadingDate.CompareTo(y.LastReadingDate), 100, 350);
            // The name column starts as the active ascending sort, which ApplyFilter relies on
            // because currentSortHeader is never null.
            NameHeader.SortDirection = ColumnSortDirection.Ascending;
            currentSortHeader = NameHeader;
        }

        public ColumnHeader NameHeader { get; private set; }
        public ColumnHeader CardNumberHeader { get; private set; }
        public ColumnHeader CardExpirationHeader { get; private set; }
        public ColumnHeader LastReadingHeader { get; private set; }

        /// <summary>
        /// One sortable column: its name, width limits and the ascending comparison, reversed for
        /// the descending direction.
        /// </summary>
        public class ColumnHeader : NotificationObject
        {
            private readonly DriverListModel model;
            private readonly Comparison<DriverModel> ascendingComparison;
            private ColumnSortDirection sortDirection;

            public ColumnHeader(DriverListModel model, string name, Comparison<DriverModel> ascendingComparison, double minWidth, double maxWidth)
            {
                this.model = model;
                this.ascendingComparison = ascendingComparison;
                Name = name;
                MinWidth = minWidth;
                MaxWidth = maxWidth;
            }

            public string Name { get; set; }
            public double MinWidth { get; set; }
            public double MaxWidth { get; set; }

            public ColumnSortDirection SortDirection
            {
                get { return sortDirection; }
                set { if (sortDirection == value) return; sortDirection = value; RaisePropertyChanged(() => SortDirection); }
            }

            public Comparison<DriverModel> Comparison
            {
                get
                {
                    // Swapping the arguments reverses the order without keeping a second
                    // comparison.
                    if (SortDirection == ColumnSortDirection.Descending)
                        return (x, y) => ascendingComparison(y, x);
                    return ascendingComparison;
                }
            }

            internal void Sort()
            {
                model.Sort(this);
            }
        }

        public ObservableCollection<LegendModel> Legends { get; private set; }

        public ObservableCollection<DriverModel> DriversList
        {
            get { return driversList; }
            set
            {
                if (driversList == value) return;
                driversList = value;
                RaisePropertyChanged(() => DriversList);
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value) return;
                isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        /// <summary>
        /// A new column sorts ascending; the same column again toggles the direction.
        /// </summary>
        internal void Sort(ColumnHeader header)
        {
            // Clicking Name and then Name again gives Ascending and then Descending; clicking Card
            // number after that resets Name to None and starts Card number at Ascending.
            if (currentSortHeader != header)
            {
                currentSortHeader.SortDirection = ColumnSortDirection.None;
                currentSortHeader = header;
                header.SortDirection = ColumnSortDirection.Ascending;
            }
            else
            {
                header.SortDirection = header.SortDirection == ColumnSortDirection.Ascending ? ColumnSortDirection.Descending : ColumnSortDirection.Ascending;
            }
            ApplyFilter();
        }

        private void LoadDriversAsync()
        {
            IsLoading = true;
            // The ToList forces the read to happen on the worker thread, not later on the UI
            // thread.
            Task.Factory.StartNew(() => storageService.GetDrivers().ToList()).ContinueWith(task =>
            {
                // Reading task.Result on a faulted task would throw, so the exception goes to the
                // handler and Show is skipped.
                if (task.IsFaulted)
                {
                    DispatcherHelper.BeginInvoke(() => TorteVo.ExceptionHandling.Handler(task.Exception));
                    return;
                }
                DispatcherHelper.BeginInvoke(() =>
                {
                    Show(task.Result);
                    IsLoading = false;
                });
            });
        }

        /// <summary>
        /// Builds the rows with their states as of now and counts each state for its legend.
        /// </summary>
        private void Show(IEnumerable<DriverData> data)
        {
            var now = nowService.Now;
            // Now is read once, so every row is judged against the same instant.
            drivers = data.Select(d => CreateDriver(d, now)).ToList();
            foreach (var legend in Legends)
                legend.Count = drivers.Count(d => d.State.HasFlag(LegendState(legend)));
            ApplyFilter();
        }

        /// <summary>
        /// With legends selected, only the drivers in one of their states are shown.
        /// </summary>
        private void ApplyFilter()
        {
            // The selected legend states are ORed together; with nothing selected the seed stays
            // CleanDriver and every driver is shown.
            var selected = Legends.Where(l => l.IsSelected).Aggregate(DriverModelState.CleanDriver, (s, l) => s | LegendState(l));
            var shown = drivers.Where(d => selected == DriverModelState.CleanDriver || (d.State & selected) != 0).ToList();
            // List.Sort is not stable, so rows with equal keys may change order between refreshes.
            shown.Sort(currentSortHeader.Comparison);
            DriversList = new ObservableCollection<DriverModel>(shown);
        }

        private DriverModel CreateDriver(DriverData data, DateTime now)
        {
            var state = DriverModelState.CleanDriver;
            // Only the dates are compared. With an interval of 30 days, a card is flagged on any
            // date up to 30 days from today, including cards that have already expired.
            if (data.CardExpirationDate.Date <= now.Date.AddDays(configService.CardExpirationInterval))
                state |= DriverModelState.CardExpiration;
            var sinceReading = now - data.LastReadingDate;
            // The overdue and due flags exclude each other. With reading 60 and due 10, more than
            // 60 days since the last reading is overdue, and more than 50 days is due; the
            // comparison uses the full time, not just the date.
            if (sinceReading > configService.CardReadingInterval)
                state |= DriverModelState.CardOverdueReading;
            else if (sinceReading > configService.CardReadingInterval - configService.CardDueReadingInterval)
                state |= DriverModelState.CardDueReading;

            Color? color = null;
            // The colour comes from the first legend in Legends order whose state the driver has;
            // with no flags the row has no colour.
            var colored = Legends.FirstOrDefault(l => state.HasFlag(LegendState(l)));
            if (colored != null)
                color = colored.ColorDenotation;
            return new DriverModel(data, state, color);
        }

        /// <summary>
        /// This is a field initializer, so it runs before the constructor body and already exists
        /// when CreateLegend fills it from the constructor.
        /// </summary>
        private readonly Dictionary<LegendModel, DriverModelState> legendStates = new Dictionary<LegendModel, DriverModelState>();

        private DriverModelState LegendState(LegendModel legend)
        {
            // A legend not made by CreateLegend has no entry here and throws KeyNotFoundException.
            return legendStates[legend];
        }

        private LegendModel CreateLegend(DriverModelState state, string description, Color color)
        {
            var legend = new LegendModel { Description = description, ColorDenotation = color, Count = 0 };
            legendStates[legend] = state;
            // Selecting or deselecting a legend refilters at once; count changes set other
            // properties and do not refilter.
            legend.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsSelected")
                    ApplyFilter();
            };
            return legend;
        }
    }

    /// <summary>
    /// A row of the drivers list.
    /// </summary>
    public class DriverModel
    {
        public DriverModel(DriverData data, DriverModelState state, Color? colorDenotation)
        {
            Data = data;
            State = state;
            ColorDenotation = colorDenotation;
        }

        public DriverData Data { get; private set; }
        public string Name { get { return Data.DriverName; } }
        public string CardNumber { get { return Data.CardNumber; } }
        public DateTime CardExpirationDate { get { return Data.CardExpirationDate; } }
        public DateTime LastReadingDate { get { return Data.LastReadingDate; } }
        public DriverModelState State { get; private set; }
        public Color? ColorDenotation { get; private set; }
    }
}
