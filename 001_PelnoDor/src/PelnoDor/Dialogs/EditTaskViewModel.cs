using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using PelnoDor.Infrastructure;
using PelnoDor.Repository;

namespace PelnoDor.Dialogs
{
	/// <summary>
	/// View model for creating/editing tasks
	/// </summary>
	[Export]
	public class EditTaskViewModel : NotificationObject
	{
		/// <summary>
		/// Initializes the instance
		/// </summary>
		/// <param name="taskRepository">The task's data repository</param>
		/// <param name="dialogService">The dialog service</param>
		[ImportingConstructor]
		public EditTaskViewModel(ITaskRepository taskRepository, IDialogService dialogService)
		{
			this.taskRepository = taskRepository;
			this.dialogService = dialogService;

			// Only these two types are offered. A blank Type is never in this list.
			Types = new ObservableCollection<string>(
				new[]
				{
					ScheduleTaskType.ReadCard,
					ScheduleTaskType.Others
				}
			);

			// Cancel closes without calling the repository, so field changes made in the dialog
			// are not saved.
			CancelCommand = new DelegateCommand(() => this.dialogService.Close());
		}

		/// <summary>
		/// Adds new task
		/// </summary>
		private void Add()
		{
			// A new task always gets a fresh Guid and CanDelete true. Save runs before Close; if
			// AddTask or Save throws, the dialog stays open.
			this.taskRepository.AddTask(
				new TaskData
				{ 
					Id = Guid.NewGuid(),
					Date = Date,
					Type = Type,
					Subject = Subject,
					Description = Description,
					Done = Done,
					AutoTask = AutoTask,
					CanDelete = true
				}
			);
			this.taskRepository.Save();
			this.dialogService.Close();
		}

		/// <summary>
		/// Updates existing task
		/// </summary>
		private void Update()
		{
			// The stored task is replaced by a new TaskData carrying the same Id and the
			// CanDelete flag it was loaded with.
			this.taskRepository.UpdateTask(
				new TaskData
				{
					Id = Id,
					Date = Date,
					Type = Type,
					Subject = Subject,
					Description = Description,
					Done = Done,
					AutoTask = AutoTask,
					CanDelete = CanDelete
				}
			);
			this.taskRepository.Save();
			this.dialogService.Close();
		}

		/// <summary>
		/// Deletes existing task
		/// </summary>
		private void Delete()
		{
			this.taskRepository.DeleteTask(Id);
			this.taskRepository.Save();
			this.dialogService.Close();
		}

		/// <summary>
		/// Closes the dialog
		/// </summary>
		private void Cancel()
		{
			this.dialogService.Close();
		}

		/// <summary>
		/// Gets a command to cancel changes and close the dialog
		/// </summary>
		public ICommand CancelCommand { get; set; }

		private DateTime date;

		/// <summary>
		/// Gets or sets the task's date
		/// </summary>
		public DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				date = value;
				RaisePropertyChanged(() => Date);
				UpdateCanSubmit();
			}
		}

		private bool done;

		/// <summary>
		/// Gets or sets the task's flag "Done"
		/// </summary>
		public bool Done
		{
			get
			{
				return done;
			}
			set
			{
				done = value;
				RaisePropertyChanged(() => Done);
			}
		}

		/// <summary>
		/// Gets available types for editing
		/// </summary>
		public ObservableCollection<string> Types { get; set; }

		private string type;

		/// <summary>
		/// Gets or sets the task's type
		/// </summary>
		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
				RaisePropertyChanged(() => Type);
				// Empty or whitespace-only text marks the field red.
				TypeColor = string.IsNullOrWhiteSpace(type) ? Colors.Red : SystemColors.WindowTextColor;
				UpdateCanSubmit();
			}
		}

		private Color typeColor;

		/// <summary>
		/// Gets the <see cref="Color"/> for the type field
		/// </summary>
		public Color TypeColor
		{
			get
			{
				return typeColor;
			}
			set
			{
				typeColor = value;
				RaisePropertyChanged(() => TypeColor);
			}
		}

		private string subject;

		/// <summary>
		/// Gets or sets the task's subject
		/// </summary>
		public string Subject
		{
			get
			{
				return subject;
			}
			set
			{
				subject = value;
				RaisePropertyChanged(() => Subject);
				SubjectColor = string.IsNullOrWhiteSpace(subject) ? Colors.Red : SystemColors.WindowTextColor;
				UpdateCanSubmit();
			}
		}

		private Color subjectColor;

		/// <summary>
		/// Gets the <see cref="Color"/> for the subject field
		/// </summary>
		public Color SubjectColor
		{
			get
			{
				return subjectColor;
			}
			set
			{
				subjectColor = value;
				RaisePropertyChanged(() => SubjectColor);
			}
		}

		private string description;

		/// <summary>
		/// Gets or sets the task's description
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
				RaisePropertyChanged(() => Description);
			}
		}

		/// <summary>
		/// Initializes the instance
		/// </summary>
		/// <param name="args">[<see cref="Guid"/>] itentification of task may be passed for edit purposes</param>
		public void Initialize(Object[] args)
		{
			TaskData taskData = null;
			// One argument means edit mode. Any other count, or an Id the repository does not
			// return, falls through to a new task. A single non-Guid argument throws.
			if (args.Length == 1)
			{
				if (!(args[0] is Guid))
					throw new InvalidOperationException();
				taskData = this.taskRepository.GetById((Guid)args[0]);
				if (!ReferenceEquals(taskData, null))
				{
					// Id and AutoTask have private setters without notification. Each notifying
					// setter after them recomputes CanSubmit, so the final state reflects all
					// loaded fields.
					Id = taskData.Id;
					AutoTask = taskData.AutoTask;
					Date = taskData.Date;
					Done = taskData.Done;
					Type = taskData.Type;
					Subject = taskData.Subject;
					Description = taskData.Description;
					// DeleteCommand is assigned only in edit mode. A new task keeps CanDelete
					// false and no delete command.
					SubmitCommand = new DelegateCommand(Update);
					DeleteCommand = new DelegateCommand(Delete);
					CanDelete = taskData.CanDelete;
					return;
				}
			}

			// An empty Type keeps CanSubmit false and the type field red until a type is chosen.
			// The subject starts with default text.
			Date = DateTime.Now;
			Type = string.Empty;
			Subject = "Новая задача";
			CanDelete = false;
			SubmitCommand = new DelegateCommand(Add);
		}

		/// <summary>
		/// Gets unique identification of an editing task
		/// </summary>
		public Guid Id { get; private set; }

		/// <summary>
		/// Gets auto task flag
		/// </summary>
		public bool AutoTask { get; private set; }

		private bool canSubmit;

		/// <summary>
		/// Updates the <see cref="CanSubmit"/> propery value
		/// </summary>
		private void UpdateCanSubmit()
		{
			// Submit needs a non-default date, a non-blank subject and a non-blank type. Done and
			// Description never affect it.
			CanSubmit =
				Date != default(DateTime) &&
				!String.IsNullOrWhiteSpace(Subject) &&
				!String.IsNullOrWhiteSpace(Type);
		}

		/// <summary>
		/// Gets a value indicating whether operation of submit is available
		/// </summary>
		public bool CanSubmit
		{
			get
			{
				return canSubmit;
			}
			set
			{
				canSubmit = value;
				RaisePropertyChanged(() => CanSubmit);
			}
		}

		private bool canDelete;

		/// <summary>
		/// Gets a value indicating whether operation of delete is available
		/// </summary>
		public bool CanDelete
		{
			get
			{
				return canDelete;
			}
			set
			{
				// Unlike the other setters, this one skips notification when the value is
				// unchanged.
				if (canDelete == value)
					return;
				canDelete = value;
				RaisePropertyChanged(() => CanDelete);
			}
		}

		private ICommand submitCommand;

		/// <summary>
		/// Gets or sets a command to submit changes and close the dialog
		/// </summary>
		public ICommand SubmitCommand
		{
			get
			{
				return submitCommand;
			}
			set
			{
				submitCommand = value;
				RaisePropertyChanged(() => SubmitCommand);
			}
		}

		private ICommand deleteCommand;

		/// <summary>
		/// Gets or sets a command to delete the task and close the dialog
		/// </summary>
		public ICommand DeleteCommand
		{
			get
			{
				return deleteCommand;
			}
			set
			{
				deleteCommand = value;
				RaisePropertyChanged(() => DeleteCommand);
			}
		}

		/// <summary>
		/// The dialog service
		/// </summary>
		private readonly IDialogService dialogService;

		/// <summary>
		/// The task's data repository
		/// </summary>
		private readonly ITaskRepository taskRepository;
	}
}
