/*
 * Runs a card read in two phases. Before the read, a selection model lists readers, takes the PIN
 * and verifies it, and its Changed event re-renders the controls on the UI thread. After a
 * successful verify, the injected reader model reads the card, and its events update progress,
 * status, card text and the button caption. The single button cancels a running read when
 * cancelling is enabled and otherwise closes the dialog. On close, the selection model is closed
 * and the reader disconnected.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using PelnoDor.Infrastructure;
using PelnoDor.Models;
using TorteVo;
using TorteVo.Client;

namespace PelnoDor.Dialogs
{
	/// <summary>
	/// Reads a driver card: pick the reader, verify the PIN, then read the card into a download
	/// file and store it.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class ReadCardDialog : DialogBase
	{
		private readonly TachoCardReader reader;
		private readonly CardReaderModel cardReaderModel;
		private SelectCardModel selectCardModel;
		/// <summary>
		/// Set once the read starts and never cleared here; from then on Refresh returns at once,
		/// so selection changes cannot overwrite the read display.
		/// </summary>
		private bool reading;
		/// <summary>
		/// True while Refresh assigns the reader list and index, so the SelectionChanged this
		/// raises is not written back into the model.
		/// </summary>
		private bool refreshing;

		[ImportingConstructor]
		public ReadCardDialog(TachoCardReader reader, [Import(RequiredCreationPolicy = CreationPolicy.NonShared)] CardReaderModel cardReaderModel)
		{
			InitializeComponent();
			progress.Maximum = UIConstans.MaxProgress;
			this.reader = reader;
			this.cardReaderModel = cardReaderModel;
			Loaded += (sender, e) =>
			{
				selectCardModel = new SelectCardModel(reader);
				selectCardModel.Changed += () => DispatcherHelper.BeginInvoke(Refresh);
				Refresh();
			};
		}

		private void Refresh()
		{
			if (reading)
				return;
			refreshing = true;
			readers.ItemsSource = selectCardModel.Readers;
			readers.SelectedIndex = selectCardModel.SelectedReaderIndex;
			refreshing = false;
			pin.IsEnabled = selectCardModel.ReadyToGetPin;
			verify.IsEnabled = selectCardModel.ReadyToVerify;
			status.Text = selectCardModel.Status;
		}

		private void ReadersSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (refreshing)
				return;
			selectCardModel.SelectedReaderIndex = readers.SelectedIndex;
			Refresh();
		}

		private void PinChanged(object sender, RoutedEventArgs e)
		{
			selectCardModel.Pin = pin.Pin;
			Refresh();
		}

		private void VerifyClick(object sender, RoutedEventArgs e)
		{
			// The panel stays disabled while the PIN is checked and is re-enabled only when
			// verification fails.
			selectPanel.IsEnabled = false;
			selectCardModel.BeginVerify(
				message => DispatcherHelper.BeginInvoke(() => status.Text = message),
				verified => DispatcherHelper.BeginInvoke(() =>
				{
					if (verified)
						ReadCard();
					else
					{
						selectPanel.IsEnabled = true;
						Refresh();
					}
				}));
		}

		private void ReadCard()
		{
			reading = true;
			Action update = () => DispatcherHelper.BeginInvoke(() =>
			{
				progress.Value = cardReaderModel.CurrentProgress;
				status.Text = cardReaderModel.ProgressMessage;
				card.Text = cardReaderModel.CardDescription;
				// The caption follows Completed, switching from the cancel label to the close
				// label when the read finishes.
				button.Content = cardReaderModel.Completed ? "Закрыть" : "Отмена";
			});
			cardReaderModel.ProgressChanged += update;
			cardReaderModel.Changed += update;
			cardReaderModel.ReadCompleted += update;
			cardReaderModel.ReadFailed += message => DispatcherHelper.BeginInvoke(() =>
			{
				status.Text = message;
				button.Content = "Закрыть";
			});
			cardReaderModel.ReadAsync();
		}

		private void ButtonClick(object sender, RoutedEventArgs e)
		{
			if (reading && cardReaderModel.CancelEnabled)
				cardReaderModel.CancelAsync();
			else
				Close();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// A read still running must be cancelled first.
			e.Cancel = reading && !cardReaderModel.Completed;
			base.OnClosing(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			if (selectCardModel != null)
				selectCardModel.Close();
			reader.Disconnect();
			base.OnClosed(e);
		}
	}
}
