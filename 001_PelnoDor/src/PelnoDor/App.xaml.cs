/*
 * Starts the program: opens a user-scope PC/SC context, composes the assembly's MEF parts with a
 * batch of shared instances, binds three named controls of the shell to regions that fill
 * themselves with exported views, and shows the shell. When stale data is found, the data cleaning
 * dialog is queued for the shell's first render.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using EvvaZa.Services.ASN;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using PelnoDor.Dialogs;
using PelnoDor.Infrastructure;
using PelnoDor.Models;
using TorteVo.PCSC;

namespace PelnoDor
{
	/// <summary>
	/// The start: composes the program with MEF, fills the shell's regions with the exported views
	/// and shows it.
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Lives from startup to exit and is exported to the container as the one shared instance.
		/// </summary>
		private SCardContext cardContext;

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			cardContext = new SCardContext();
			cardContext.Open(ContextScope.User);

			var container = new CompositionContainer(new AssemblyCatalog(typeof(App).Assembly));
			var batch = new CompositionBatch();
			batch.AddExportedValue(container);
			batch.AddExportedValue(cardContext);
			batch.AddExportedValue(new ASN_1_Converter(Encoding.GetEncoding(28595)));
			batch.AddExportedValue<IEventAggregator>(new EventAggregator());
			container.Compose(batch);

			var shell = container.GetExportedValue<Shell>();
			MainWindow = shell;
			foreach (var regionName in new[] { RegionNames.DriversRegion, RegionNames.ScheduleRegion, RegionNames.FilesRegion })
			{
				var behavior = container.GetExportedValue<AutoPopulateExportedViewsBehavior>();
				behavior.Region = new Region(regionName, (ItemsControl)shell.FindName(regionName));
				behavior.Attach();
			}

			if (container.GetExportedValue<IDataCleaningModelService>().HasStaleData())
			{
				EventHandler showCleaning = null;
				// Declared null first so the lambda can refer to itself and unsubscribe on its
				// first run, which opens the dialog only once. It is hooked before Show so the
				// first ContentRendered is not missed.
				showCleaning = (sender, args) =>
				{
					shell.ContentRendered -= showCleaning;
					container.GetExportedValue<IDialogService>().Show<DataCleaningDialog>();
				};
				shell.ContentRendered += showCleaning;
			}
			shell.Show();
		}

		protected override void OnExit(ExitEventArgs e)
		{
			cardContext.Dispose();
			base.OnExit(e);
		}
	}
}
