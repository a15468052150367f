/*
 * Bindable task view model built through MEF. Its property setters raise change notifications and
 * keep derived display values in step with the underlying data. Setting Date refreshes its
 * short-date text. Setting Done or Type refreshes the done text and the colour, which is looked up
 * through the configuration service. EditTaskCommand opens an edit dialog and passes it only the
 * task's Id.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PelnoDor.Services;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Media;
using PelnoDor.Dialogs;
using PelnoDor.Infrastructure;

namespace PelnoDor.Models
{
    [Export]
    public class TaskModel : NotificationObject
    {
        private readonly IConfigurationService configService;
        private readonly IDialogService dialogService;
        private string subject;
        private string type;
        private bool done;
        private string doneDescr;
        private DateTime date;
        private string dateDescr;
        private string description;

        [ImportingConstructor]
        public TaskModel(IConfigurationService configService, IDialogService dialogService)
        {
            this.configService = configService;
            this.dialogService = dialogService;
            
            EditTaskCommand = new DelegateCommand(EditTask);
        }

        public void EditTask()
        {
            // Only Id is handed to the dialog, so Id should be assigned before this command is
            // executed.
            this.dialogService.Show<EditTaskDialog>(this.Id);
        }

        public Guid Id { get; set; }

        public DateTime Date
        {
            get
            {
                return this.date;
            }
            set
            {
                this.date = value;
                this.RaisePropertyChanged(() => this.Date);
                // Every Date assignment also rewrites DateDescr, using the current culture's short
                // date pattern.
                this.DateDescr = this.date.ToShortDateString();
            }
        }

        public string DateDescr
        {
            get { return this.dateDescr; }
            set
            {
                this.dateDescr = value;
                this.RaisePropertyChanged(() => this.DateDescr);
            }
        }

        /// <summary>
        /// There is no equality check here, so every assignment raises notifications and recomputes
        /// the colour, even if the value is unchanged.
        /// </summary>
        public bool Done
        {
            get { return done; }
            set
            {
                this.done = value;
                this.RaisePropertyChanged(() => this.Done);

                // The DoneDescr setter raises a notification only when this text actually differs
                // from the old one.
                this.DoneDescr = done ? "да" : "нет";
                this.SetColor();
            }
        }

        public string DoneDescr
        {
            get
            {
                return this.doneDescr;
            }
            set
            {
                if (this.doneDescr != value)
                {
                    this.doneDescr = value;
                    this.RaisePropertyChanged(() => this.DoneDescr);
                }
            }
        }

        public string Type
        {
            get { return type; }
            set
            {
                // A repeated assignment of the same type string does nothing, so no notification
                // and no colour lookup.
                if (this.type != value)
                {
                    this.type = value;
                    this.RaisePropertyChanged(() => this.Type);

                    this.SetColor();
                }
            }
        }

        /// <summary>
        /// Done takes precedence over the type colour. If the task is not done and its type has no
        /// configured colour, ColorDenotation keeps whatever value it had before. For example, it
        /// still holds the done colour after Done is set back to false.
        /// </summary>
        private void SetColor()
        {
            Color c;
            if (Done)
            {
                this.ColorDenotation = configService.DoneTaskColor;
            }
            else if (this.configService.TryGetTaskTypeColor(this.Type, out c))
            {
                this.ColorDenotation = c;    
            }
        }

        public string Subject
        {
            get { return subject; }
            set
            {
                this.subject = value;
                this.RaisePropertyChanged(() => this.Subject);
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                this.description = value;
                this.RaisePropertyChanged(() => this.Description);
            }
        }

        /// <summary>
        /// This is a plain auto-property and raises no change notification of its own when SetColor
        /// assigns it.
        /// </summary>
        public Color? ColorDenotation { get; set; }

        public bool AutoTask { get; set; }

        public ICommand EditTaskCommand { get; set; }
    }
}
