using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using PelnoDor.Repository;
using PelnoDor.Services;

using System.ComponentModel.Composition;

namespace PelnoDor.Models
{
	/// <summary>
	/// Specifies data cleaning service
	/// </summary>
	public interface IDataCleaningModelService
	{
		/// <summary>
		/// Gets date limit for stale data
		/// </summary>
		DateTime StaleDateLimit { get; }

		/// <summary>
		/// Checks for data, which sentenced to be cleaned
		/// </summary>
		/// <returns>Returns true in case at least one stale data presents, false otherwise.</returns>
		Boolean HasStaleData();

		/// <summary>
		/// Finds stale data
		/// </summary>
		/// <remarks>Gets instance of <see cref="StaleData"/> collection</remarks>
		/// <param name="progressHandler">Holder to notify caller about data process</param>
		Task<StaleData> FindStaleDataAsync(Action<ProgressState> progressHandler);

		/// <summary>
		/// Cleans given stale data
		/// </summary>
		/// <param name="staleData">Data to delete</param>
		/// <param name="progressHandler">Holder to notify caller about data process</param>
		Task CleanStaleDataAsync(StaleData staleData, Action<ProgressState> progressHandler);
	}

	/// <summary>
	/// Contains functionality for deleting old data
	/// </summary>
	[Export(typeof(IDataCleaningModelService))]
	public class DataCleaningModelService : IDataCleaningModelService
	{
		/// <summary>
		/// Constructor
		/// </summary>
		[ImportingConstructor]
		public DataCleaningModelService(IConfigurationService configService, IDriverStorageProvider driversRepository)
		{
			this.driversRepo = driversRepository;
			this.configService = configService;
			// The limit is fixed once at construction: today's date at midnight minus the
			// configured months. For example, 6 months from 31 August gives 28 or 29 February,
			// because AddMonths clamps the day. The limit does not move if the service outlives
			// the day.
			staleDateLimit = DateTime.Now.Date.AddMonths(-1 * this.configService.FilesStalePeriodInMonth);
		}

		/// <summary>
		/// Gets date limit for stale data
		/// </summary>
		public DateTime StaleDateLimit
		{
			get
			{
				return staleDateLimit;
			}
		}

		/// <summary>
		/// Checks for data, which sentenced to be cleaned
		/// </summary>
		/// <returns>Returns true in case at least one stale data presents, false otherwise.</returns>
		public Boolean HasStaleData()
		{
			// Dates only are compared, and a file read exactly on the limit date counts as stale.
			return driversRepo.GetDrivers().Any(d => d.Files.Any(f => f.ReadingDate.Date <= staleDateLimit.Date));
		}

		/// <summary>
		/// Finds stale data
		/// </summary>
		/// <remarks>Gets instance of <see cref="StaleData"/> collection</remarks>
		/// <param name="progressHandler">Holder to notify caller about data process</param>
		public Task<StaleData> FindStaleDataAsync(Action<ProgressState> progressHandler)
		{
			// progressHandler is invoked from inside the started task, so it must be callable from
			// whatever thread that task runs on.
			return Task.Factory.StartNew(() =>
			{
				// Indeterminate state
				progressHandler(ProgressState.CreateIndeterminate("Поиск устаревших данных ..."));

				// Get drivers
				var drivers = driversRepo.Drivers; // not a perfomance shoot
				var driverIndex = 0;

				// Resulted data
				var driversForDeletion = new List<DriverData>();
				var filesForDeletion = new List<Tuple<DriverData, FileData>>();

				foreach (var driver in drivers)
				{
					// evaluate drivers
					progressHandler(ProgressState.Create("Поиск устаревших данных ...", drivers.Count, driverIndex++));

					// Find stale data
					var files = new List<FileData>(driver.Files);
					// This uses the same inclusive, date-only rule as HasStaleData, so both agree
					// on what is stale.
					var staleFiles = files.Where(f => f.ReadingDate.Date <= staleDateLimit.Date).ToList();

					// Check result: driver and it's files or files only sentenced to be deleted
					if (staleFiles.Any())
					{
						// A driver whose every file is stale is deleted whole. Otherwise only its
						// stale files are listed, each paired with its driver so the card number
						// is available at delete time.
						if (driver.Files.Count == staleFiles.Count)
							driversForDeletion.Add(driver);
						else
							filesForDeletion.AddRange(staleFiles.Select(f => new Tuple<DriverData, FileData>(driver, f)));
					}
				}
				// At this point driverIndex equals drivers.Count, so the final report shows
				// completion.
				progressHandler(ProgressState.Create("Найдены данные для удаления", drivers.Count, driverIndex++));
				return StaleData.Create(driversForDeletion, filesForDeletion);
			});
		}

		/// <summary>
		/// Cleans given stale data
		/// </summary>
		/// <param name="staleData">Data to delete</param>
		/// <param name="progressHandler">Holder to notify caller about data process</param>
		public Task CleanStaleDataAsync(StaleData staleData, Action<ProgressState> progressHandler)
		{
			return Task.Factory.StartNew(() =>
			{
				// Each whole-driver deletion and each single-file deletion counts as one progress
				// step.
				int maxTasks = staleData.Drivers.Count + staleData.Files.Count;
				int count = 0;

				foreach (var d in staleData.Drivers)
				{
					// Progress is reported before each delete, so the value shown is the number of
					// deletions already done.
					progressHandler(ProgressState.Create("Выполняется удаление старых данных ...", maxTasks, count++));
					this.driversRepo.DeleteDriver(d.CardNumber);
				}

				foreach (var f in staleData.Files)
				{
					progressHandler(ProgressState.Create("Выполняется удаление старых данных ...", maxTasks, count++));
					this.driversRepo.DeleteDriverFile(f.Item1.CardNumber, f.Item2.DDDFileName);
				}

				// Everything is saved once at the end. If any delete throws, Save is not reached.
				this.driversRepo.Save();
				progressHandler(ProgressState.Create("Удаление старых данных выполнено", maxTasks, maxTasks));
			});
		}

		/// <summary>
		/// Service configuration handler
		/// </summary>
		private readonly IConfigurationService configService;

		/// <summary>
		/// Instance of <see cref="IDriverStorageProvider"/> to perform data cleaning
		/// </summary>
		private readonly IDriverStorageProvider driversRepo;

		/// <summary>
		/// Field created for perfomance purposes
		/// </summary>
		private DateTime staleDateLimit;
	}
}
