using System.ComponentModel.Composition;
using PelnoDor.Infrastructure;

namespace PelnoDor.Dialogs
{
	/// <summary>
	/// Creates or edits a task; the args of IDialogService.Show go to the view model.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class EditTaskDialog : DialogBase
	{
		private readonly EditTaskViewModel viewModel;

		[ImportingConstructor]
		public EditTaskDialog([Import(RequiredCreationPolicy = CreationPolicy.NonShared)] EditTaskViewModel viewModel)
		{
			InitializeComponent();
			DataContext = this.viewModel = viewModel;
		}

		public override void Initialize(object[] args)
		{
			viewModel.Initialize(args);
		}
	}
}
