/*
 * Hosts the main window's commands. The simple ones just open a dialog through the dialog service.
 * Import and export each build a model, open a progress dialog and, inside its setup callback,
 * wire the model's progress, completion and failure events to it, hand it the model's cancel and
 * start the model. Export runs when ExportCardFileEvent is published with the files to write,
 * since the constructor subscribes to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
using PelnoDor.Dialogs;
using PelnoDor.Infrastructure;
using PelnoDor.Models;
using PelnoDor.Repository;
using PelnoDor.Services;

namespace PelnoDor
{
	/// <summary>
	/// The main window: a region for the drivers, the tasks and the files, and a command for each
	/// job. It also answers the export event of the files list.
	/// </summary>
	[Export]
	public partial class Shell : Window
	{
		private readonly IDialogService dialogService;
		private readonly IStorageService storageService;
		private readonly IConfigurationService configService;
		private readonly INowService nowService;

		[ImportingConstructor]
		public Shell(IDialogService dialogService, IStorageService storageService, IConfigurationService configService, INowService nowService, IEventAggregator eventAggregator)
		{
			InitializeComponent();
			this.dialogService = dialogService;
			this.storageService = storageService;
			this.configService = configService;
			this.nowService = nowService;
			eventAggregator.GetEvent<ExportCardFileEvent>().Subscribe(ExportFiles);
		}

		private void ReadCardClick(object sender, RoutedEventArgs e)
		{
			dialogService.Show<ReadCardDialog>();
		}

		private void ImportFileClick(object sender, RoutedEventArgs e)
		{
			var openFile = new OpenFileDialog { Filter = "Файлы тахографа (*.ddd)|*.ddd", Title = "Импорт файла" };
			if (openFile.ShowDialog(this) != true)
				return;
			// The import is given the clock service's time at the moment the file is picked.
			var model = new ImportDDDFileModel(storageService, nowService.Now, openFile.FileName);
			dialogService.Show<ProgressDialog>("Импорт файла", (Action<ProgressDialog>)(dialog =>
			{
				// Progress and completion both re-read the model's state; a failure shows its own
				// message and turns cancel off.
				Action update = () => dialog.Update(model.CurrentProgress, model.ProgressMessage, model.CancelEnabled);
				model.ProgressChanged += update;
				model.ImportCompleted += update;
				model.ImportFailed += message => dialog.Update(model.CurrentProgress, message, false);
				dialog.CancelAction = model.CancelAsync;
				// Started last, after every handler and the cancel action are in place, so no
				// early event is lost.
				model.ImportAsync();
			}));
		}

		private void NewTaskClick(object sender, RoutedEventArgs e)
		{
			dialogService.Show<EditTaskDialog>();
		}

		private void CleanDataClick(object sender, RoutedEventArgs e)
		{
			dialogService.Show<DataCleaningDialog>();
		}

		private void ExportFiles(IEnumerable<FileModel> files)
		{
			// The using block disposes the folder picker once the progress dialog's Show call has
			// returned.
			using (var folder = new System.Windows.Forms.FolderBrowserDialog { Description = "Папка для экспорта файлов" })
			{
				if (folder.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				// The configuration service and the chosen folder go to the export model together
				// with the files carried by the event.
				var model = new ExportCardFileModel(configService, folder.SelectedPath, files);
				dialogService.Show<ProgressDialog>("Экспорт файлов", (Action<ProgressDialog>)(dialog =>
				{
					Action update = () => dialog.Update(model.CurrentProgress, model.ProgressMessage, model.CancelEnabled);
					model.ProgressChanged += update;
					model.ExportCompleted += update;
					model.ExportFailed += message => dialog.Update(model.CurrentProgress, message, false);
					dialog.CancelAction = model.CancelAsync;
					model.ExportAsync();
				}));
			}
		}
	}
}
