using System;
using System.ComponentModel.Composition;
using System.Windows;
using PelnoDor.Infrastructure;
using TorteVo;

namespace PelnoDor.Dialogs
{
	/// <summary>
	/// Shows the progress of a background job (import, export). Args: the title, and an
	/// Action&lt;ProgressDialog&gt; that subscribes to the job and starts it once the dialog is shown.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class ProgressDialog : DialogBase
	{
		private bool cancelEnabled = true;

		public ProgressDialog()
		{
			InitializeComponent();
			progress.Maximum = UIConstans.MaxProgress;
		}

		/// <summary>
		/// Cancels the job while it can be cancelled.
		/// </summary>
		public Action CancelAction { get; set; }

		public override void Initialize(object[] args)
		{
			Title = (string)args[0];
			var start = (Action<ProgressDialog>)args[1];
			Loaded += (sender, e) => start(this);
		}

		/// <summary>
		/// Called from the job's thread: shows its progress and message; once it can no longer be
		/// cancelled, the button closes the dialog.
		/// </summary>
		public void Update(int currentProgress, string currentMessage, bool canCancel)
		{
			DispatcherHelper.BeginInvoke(() =>
			{
				progress.Value = currentProgress;
				message.Text = currentMessage;
				cancelEnabled = canCancel;
				button.Content = canCancel ? "Отмена" : "Закрыть";
			});
		}

		private void ButtonClick(object sender, RoutedEventArgs e)
		{
			if (cancelEnabled && CancelAction != null)
				CancelAction();
			else
				Close();
		}
	}
}
