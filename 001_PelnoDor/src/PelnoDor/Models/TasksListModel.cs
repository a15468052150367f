/*
 * Backs a sortable task list. The constructor builds five column headers, each holding an
 * ascending and a descending comparison. It then starts a load and subscribes to the message
 * service so that a TasksChangedMessage triggers a reload. Each load sets IsLoading and fetches
 * task data from the model service. A continuation turns that data into TaskModel objects, sorts
 * them with the current header's comparison, and swaps in a new TasksList on the dispatcher.
 * Clicking a header goes through Sort, which changes the sort directions and reloads from the
 * service instead of re-sorting the list already in memory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using PelnoDor.Services;
using PelnoDor.Repository;
using TorteVo;
using System.Windows.Input;
using PelnoDor.Infrastructure;
using PelnoDor.Dialogs;
namespace PelnoDor.Models
{
    /// <summary>
    /// With the NonShared policy, each import gets its own instance, and each instance subscribes
    /// to the message service and loads tasks separately.
    /// </summary>
    [Export(typeof(TasksListModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TasksListModel : NotificationObject
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IConfigurationService configService;
        private readonly IStorageService storageService;
        private readonly IMessageService messageService;
        private ObservableCollection<TaskModel> tasksList;
        private bool isLoading;
        private ITaskListModelService modelService;
        /// <summary>
        /// The header whose comparison orders every load. FillInHeaders sets it to DateHeader, and
        /// only Sort changes it later.
        /// </summary>
        private ColumnHeader currentSortHeader;
        private readonly IDialogService dialogService;
        [ImportingConstructor]
        public TasksListModel(IEventAggregator eventAggregator, IConfigurationService configService, IStorageService storageService, IMessageService messageService, IDialogService dialogService, ITaskListModelService modelService)
        {
            this.eventAggregator = eventAggregator;
            this.configService = configService;
            this.storageService = storageService;
            this.messageService = messageService;
            this.modelService = modelService;
            this.dialogService = dialogService;
            CreateTaskCommand = new DelegateCommand(CreateTask);
            this.messageService.Published += Message_Published;
            // This must run before LoadTasksAsync, because the load's continuation reads
            // currentSortHeader.Comparison. That continuation may run on another thread as soon as
            // the fetch finishes.
            FillInHeaders();
            LoadTasksAsync();
        }
        private void FillInHeaders()
        {
            DateHeader = new ColumnHeader(this, "Дата",
                    (x, y) => { return x.Date.CompareTo(y.Date); },
                    (x, y) => { return y.Date.CompareTo(x.Date); }, 60,350);
            DoneHeader = new ColumnHeader(this, "Выполнено",
                    (x, y) => { return x.Done.CompareTo(y.Done); },
                    (x, y) => { return y.Done.CompareTo(x.Done); }, 80, 350);
            TypeHeader = new ColumnHeader(this, "Тип задачи",
                    (x, y) => { return x.Type.CompareTo(y.Type); },
                    (x, y) => { return y.Type.CompareTo(x.Type); }, 90, 350);
            SubjectHeader = new ColumnHeader(this, "Тема",
                    (x, y) => { return x.Subject.CompareTo(y.Subject); },
                    (x, y) => { return y.Subject.CompareTo(x.Subject); }, 100, 350);
            // Description is compared with string.Compare, which orders a null before any string
            // instead of calling a method on it.
            DescriptionHeader = new ColumnHeader(this, "Описание",
                    (x, y) => { return string.Compare(x.Description, y.Description); },
                    (x, y) => { return string.Compare(y.Description, x.Description); }, 100, 350);
            // Tasks are therefore first shown ordered by date, oldest first.
            DateHeader.SortDirection = ColumnSortDirection.Ascending;
            currentSortHeader = DateHeader;
        }
        public ColumnHeader DateHeader { get; private set; }
        public ColumnHeader DoneHeader { get; private set; }
        public ColumnHeader TypeHeader { get; private set; }
        public ColumnHeader SubjectHeader { get; private set; }
        public ColumnHeader DescriptionHeader { get; private set; }

        public class ColumnHeader : NotificationObject
        {
            private TasksListModel model;
            public ColumnHeader(TasksListModel model, string name, 
                Comparison<TaskModel> ascendingComparison, 
                Comparison<TaskModel> descendingComparison,
                double minWidth, double maxWidth)
            {
                this.model = model;
                this.ascendingComparison = ascendingComparison;
                this.descendingComparison = descendingComparison;
                Name = name;
                MinWidth = minWidth;
                MaxWidth = maxWidth;
            }
            /// <summary>
            /// Uses a default minimum width of 50 and a maximum width of 350.
            /// </summary>
            public ColumnHeader(TasksListModel model, string name, 
                Comparison<TaskModel> ascendingComparison, 
                Comparison<TaskModel> descendingComparison) :
                this(model, name, ascendingComparison, descendingComparison, 50, 350)
            {
                
            }
            public string Name { get; set; }
            private ColumnSortDirection sortDirection;
            public ColumnSortDirection SortDirection 
            { 
                get { return sortDirection; } 
                // Change notification is raised only when the direction actually changes.
                set { if (sortDirection == value) return; sortDirection = value; RaisePropertyChanged(() => SortDirection); }
            }
            private Comparison<TaskModel> ascendingComparison;
            private Comparison<TaskModel> descendingComparison;

            /// <summary>
            /// Ascending returns the ascending comparison, and every other value, None included,
            /// falls through to the descending one. A header reset to None by Sort would still
            /// yield a descending order if it were asked.
            /// </summary>
            public Comparison<TaskModel> Comparison
            {
                get
                {
                    switch (SortDirection)
                    {
                        case ColumnSortDirection.None:
                            break;
                        case ColumnSortDirection.Ascending:
                            return ascendingComparison;
                        case ColumnSortDirection.Descending:
                            return descendingComparison;
                        default:
                            break;
                    }
                    return descendingComparison;
                }
            }

            /// <summary>
            /// Hands the click to the owning model, which decides the new directions and reloads.
            /// </summary>
            internal void Sort()
            {
                model.Sort(this);
            }

            public double MinWidth { get; set; }
            public double MaxWidth { get; set; }
        }
        /// <summary>
        /// Runs as a ContinueWith continuation, possibly off the UI thread. Mapping and sorting
        /// happen here, and only the property updates are marshalled through DispatcherHelper.
        /// </summary>
        private void GetTasksCompleted(System.Threading.Tasks.Task<IEnumerable<TaskData>> task)
        {
            // A faulted task must not reach Result, which would throw again inside the
            // continuation. HandleAsyncFault clears IsLoading.
            if (task.Status == TaskStatus.Faulted)
            {
                HandleAsyncFault(task);
                return;
            }
            List<TaskModel> tasks = task.Result
                .Select(taskData =>
                    new TaskModel(configService, dialogService)
                    {
                        Id = taskData.Id,
                        Date = taskData.Date,
                        Type = taskData.Type,
                        Subject = taskData.Subject,
                        Description = taskData.Description,
                        Done = taskData.Done,
                        AutoTask = taskData.AutoTask
                    }).ToList();
            // Sorting happens before the collection is built, so the UI receives an already
            // ordered list in a single assignment.
            tasks.Sort(currentSortHeader.Comparison);
            DispatcherHelper.BeginInvoke(() =>
            {
                // A new collection is created on each load, so the setter's reference check always
                // passes and bindings are notified.
                TasksList = new ObservableCollection<TaskModel>(tasks);
                IsLoading = false;
            });
        }


        /// <summary>
        /// Clears IsLoading on the dispatcher and passes the task's AggregateException to the
        /// shared handler there.
        /// </summary>
        private void HandleAsyncFault(Task task)
        {
            DispatcherHelper.BeginInvoke(() =>
            {
                IsLoading = false;
                TorteVo.ExceptionHandling.Handler(task.Exception);
            });
        }

        /// <summary>
        /// Receives every published object. Anything that is not a TasksChangedMessage is ignored.
        /// </summary>
        private void Message_Published(object obj)
        {
            TasksChangedMessage msg = obj as TasksChangedMessage;
            if (!ReferenceEquals(msg, null))
            {
                // Set on the thread that published the message. It does the same thing as
                // LoadTasksAsync.
                IsLoading = true;
                modelService.GetTasksAsync().ContinueWith(GetTasksCompleted);
            }
        }

        public bool IsLoading
        {
            get
            {
                return isLoading; 
            }
            set
            {
                // Setting the same value again raises no notification.
                if (isLoading == value)
                    return;
                isLoading = value;
                RaisePropertyChanged(()=> IsLoading);
            }
        }
        public ObservableCollection<TaskModel> TasksList 
        { 
            get
            {
                return tasksList; 
            }
            set
            {
                // A reference comparison, so assigning the same instance again raises no
                // notification.
                if (tasksList == value)
                {
                    return; 
                }
                tasksList = value;
                RaisePropertyChanged(()=> TasksList);
            }
        }
        public ICommand CreateTaskCommand { get; set; }

        /// <summary>
        /// Only opens the dialog. The list itself is refreshed only by a TasksChangedMessage or a
        /// sort.
        /// </summary>
        private void CreateTask()
        {

            dialogService.Show<EditTaskDialog>();
        }

        /// <summary>
        /// Headers are matched by Name. Starting from Date ascending, a click on Date makes it
        /// descending, and a second click makes it ascending again. A click on Type then sets Date
        /// to None and Type to ascending.
        /// </summary>
        internal void Sort(ColumnHeader header)
        {
            if (currentSortHeader.Name != header.Name)
            {
                currentSortHeader.SortDirection = ColumnSortDirection.None;
                currentSortHeader = header;
                currentSortHeader.SortDirection = ColumnSortDirection.Ascending;
            }
            else
            {
                switch (currentSortHeader.SortDirection)
                {
                    case ColumnSortDirection.Ascending:
                        currentSortHeader.SortDirection = ColumnSortDirection.Descending;
                        break;
                    default:
                        currentSortHeader.SortDirection = ColumnSortDirection.Ascending;
                        break;
                }
            }
            // Each sort fetches the tasks again, and the new direction takes effect in
            // GetTasksCompleted.
            LoadTasksAsync();
        }

        private void LoadTasksAsync()
        {
            // Raised before the fetch starts. It is cleared on the dispatcher by GetTasksCompleted
            // or HandleAsyncFault.
            IsLoading = true;
            modelService.GetTasksAsync().ContinueWith(GetTasksCompleted);
        }
    }
}
