using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.ComponentModel.Composition;
using PelnoDor.Infrastructure;
using PelnoDor.Models;

using static PelnoDor.Models.TasksListModel;

namespace PelnoDor.Controls
{
	/// <summary>
	/// Interaction logic for TasksListControl.xaml
	/// </summary>
	[ViewExport(RegionName = RegionNames.ScheduleRegion)]
	public partial class TasksListControl : UserControl
	{
		/// <summary>
		/// The task list this view shows; its column headers are the columns' header objects.
		/// </summary>
		[Import]
		public TasksListModel Model
		{
			set
			{
				DataContext = value;
				dateColumn.Header = value.DateHeader;
				doneColumn.Header = value.DoneHeader;
				typeColumn.Header = value.TypeHeader;
				subjectColumn.Header = value.SubjectHeader;
				descriptionColumn.Header = value.DescriptionHeader;
			}
		}

		/// <summary>
		/// A double-click on a row edits its task.
		/// </summary>
		private void RowDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			((TaskModel)((ListViewItem)sender).DataContext).EditTaskCommand.Execute(null);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public TasksListControl()
		{
			// InitializeComponent must run first so the named ListView exists. The drag handler is
			// registered with handledEventsToo set to true, so it still runs after the header's
			// own thumb handling has marked DragDelta as handled.
			InitializeComponent();

			// Register to handle thumb drags in header column panel
			tasksListControl.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
		}

		/// <summary>
		/// Handler that allows interact with header columns
		/// </summary>
		private void GridViewColumnHeaderClick(object sender, RoutedEventArgs e)
		{
			GridViewColumnHeader c = e.OriginalSource as GridViewColumnHeader;
			if (ReferenceEquals(c, null) || ReferenceEquals(c.Column, null))
				return;
			// Only columns whose header object is a ColumnHeader sort. Plain headers and the
			// padding header, which has no Column, are ignored.
			ColumnHeader h = c.Column.Header as ColumnHeader;
			if (ReferenceEquals(h, null))
				return;
			h.Sort();
		}

		/// <summary>
		/// Controls column header size
		/// </summary>
		private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// Get the dragged thumb
			Thumb thumb = e.OriginalSource as Thumb;
			if (ReferenceEquals(thumb, null))
				return;

			// Get the header in which the thumb lies
			GridViewColumnHeader h = thumb.TemplatedParent as GridViewColumnHeader;
			if (ReferenceEquals(h, null))
				return;

			// Get the header instance
			ColumnHeader c = h.Content as ColumnHeader;
			if (ReferenceEquals(c, null))
				return;

			// Set the valid column width
			if (h.Column.ActualWidth < c.MinWidth)
				h.Column.Width = c.MinWidth;

			// The clamp runs on every drag step, so a drag beyond either limit snaps back to
			// MinWidth or MaxWidth.
			if (h.Column.ActualWidth > c.MaxWidth)
				h.Column.Width = c.MaxWidth;
		}
	}
}
