/*
 * Keeps the drivers, each with its download files, in memory and persists them to Drivers.xml in
 * the data folder. Every read and change takes a lock on the in-memory list, and readers get
 * copies. Changes stay in memory until Save writes the list and then publishes
 * DriversChangedMessage. Deleting a driver or a file also removes that file's download and XML
 * from the data folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using PelnoDor.Services;
using TorteVo;

namespace PelnoDor.Repository
{
    /// <summary>
    /// Drivers with their files, kept in Drivers.xml in the data folder. Save publishes
    /// DriversChangedMessage.
    /// </summary>
    [Export(typeof(IDriverStorageProvider))]
    public class DriverStorageProvider : IDriverStorageProvider
    {
        private readonly string dataDir;
        private readonly string fileName;
        private readonly IMessageService messageService;
        /// <summary>
        /// This list is loaded once, in the constructor, and is used as its own lock.
        /// </summary>
        private readonly List<DriverData> drivers;

        [ImportingConstructor]
        public DriverStorageProvider(IConfigurationService configService, IMessageService messageService)
            : this(configService.DataDir, messageService)
        {
        }

        /// <summary>
        /// Takes the folder directly instead of reading it from the configuration.
        /// </summary>
        public DriverStorageProvider(string dataDir, IMessageService messageService)
        {
            this.dataDir = dataDir;
            this.messageService = messageService;
            fileName = Path.Combine(dataDir, "Drivers.xml");
            drivers = DataSerializer.DeserializeList<DriverData>(fileName);
        }

        public IEnumerable<DriverData> GetDrivers()
        {
            return Drivers;
        }

        /// <summary>
        /// A copy, so a caller may delete while it walks the list.
        /// </summary>
        public IList<DriverData> Drivers
        {
            // A lock guards the copy, so the list cannot change while it is being taken.
            get { lock (drivers) return drivers.ToList(); }
        }

        public DriverData UpdateDriver(string cardNumber, DateTime cardExpirationDate, DateTime readingDate, string driverName)
        {
            lock (drivers)
            {
                // The card number is the key, and the first match wins; an unknown card adds a new
                // driver with an empty file list.
                var driver = drivers.FirstOrDefault(d => d.CardNumber == cardNumber);
                if (driver == null)
                {
                    driver = new DriverData { CardNumber = cardNumber };
                    drivers.Add(driver);
                }
                driver.DriverName = driverName;
                driver.CardExpirationDate = cardExpirationDate;
                // The last reading date only moves forward: importing an older file after a newer
                // one keeps the newer date, while the name and expiry always take the latest
                // call's values.
                if (readingDate > driver.LastReadingDate)
                    driver.LastReadingDate = readingDate;
                return driver;
            }
        }

        /// <summary>
        /// An IOException is logged and gives false without publishing; other exceptions propagate.
        /// The message is published outside the lock.
        /// </summary>
        public bool Save()
        {
            try
            {
                lock (drivers)
                    DataSerializer.Serialize(drivers.ToArray(), fileName);
            }
            catch (IOException ex)
            {
                ExceptionHandling.Log(ex);
                return false;
            }
            messageService.Publish(new DriversChangedMessage());
            return true;
        }

        public void DeleteDriver(string cardNumber)
        {
            lock (drivers)
            {
                // ToList takes a snapshot, since removing from the list while enumerating it would
                // throw.
                foreach (var driver in drivers.Where(d => d.CardNumber == cardNumber).ToList())
                {
                    // Both files on disk of each of the driver's files are removed before the
                    // record itself.
                    driver.Files.ForEach(DeleteFiles);
                    drivers.Remove(driver);
                }
            }
        }

        public void DeleteDriverFile(string cardNumber, string dddFileName)
        {
            lock (drivers)
            {
                foreach (var driver in drivers.Where(d => d.CardNumber == cardNumber))
                {
                    // The snapshot lets the loop remove entries from the driver's own file list.
                    foreach (var file in driver.Files.Where(f => f.DDDFileName == dddFileName).ToList())
                    {
                        DeleteFiles(file);
                        driver.Files.Remove(file);
                    }
                }
            }
        }

        private void DeleteFiles(FileData file)
        {
            // File.Delete does not throw when the file does not exist.
            File.Delete(Path.Combine(dataDir, file.DDDFileName));
            File.Delete(Path.Combine(dataDir, file.LogFileName));
        }
    }
}
