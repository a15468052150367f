using System.ComponentModel.Composition;
using PelnoDor.Infrastructure;

namespace PelnoDor.Dialogs
{
	/// <summary>
	/// Finds the stale drivers and files, lists them and deletes them on request.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class DataCleaningDialog : DialogBase
	{
		[ImportingConstructor]
		public DataCleaningDialog([Import(RequiredCreationPolicy = CreationPolicy.NonShared)] DataCleaningViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
		}
	}
}
