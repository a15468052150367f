using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.ComponentModel.Composition;
using PelnoDor.Infrastructure;
using PelnoDor.Models;

using static PelnoDor.Models.DriverListModel;

namespace PelnoDor.Controls
{
	/// <summary>
	/// Interaction logic for DriversListControl.xaml
	/// </summary>
	[ViewExport(RegionName = RegionNames.DriversRegion)]
	public partial class DriversListControl : UserControl
	{
		/// <summary>
		/// The drivers list this view shows; its column headers are the columns' header objects.
		/// </summary>
		[Import]
		public DriverListModel Model
		{
			set
			{
				DataContext = value;
				nameColumn.Header = value.NameHeader;
				cardNumberColumn.Header = value.CardNumberHeader;
				cardExpirationColumn.Header = value.CardExpirationHeader;
				lastReadingColumn.Header = value.LastReadingHeader;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public DriversListControl()
		{
			// InitializeComponent must run first so the named ListView exists. The drag handler is
			// registered with handledEventsToo set to true, so it still runs after the header's
			// own thumb handling has marked DragDelta as handled.
			InitializeComponent();

			// Register to handle thumb drags in header column panel
			driverListControl.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
		}

		/// <summary>
		/// Interacting with header columns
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
		/// Handler which controls and allows column resizing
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
