using System.ComponentModel.Composition;
using System.Windows.Controls;
using PelnoDor.Infrastructure;
using PelnoDor.Models;

namespace PelnoDor.Controls
{
	/// <summary>
	/// The files list: dates, search, the tree of drivers and their files to tick, and export.
	/// </summary>
	[ViewExport(RegionName = RegionNames.FilesRegion)]
	public partial class FilesListControl : UserControl
	{
		public FilesListControl()
		{
			InitializeComponent();
		}

		[Import]
		public FilesListModel Model
		{
			set { DataContext = value; }
		}
	}
}
