/*
 * Imports download files into the data folder. Each file is copied under a generated name, its
 * parsed content is written beside it as XML, and it is recorded under its card's driver through
 * the driver storage or under its vehicle in Vehicles.xml. Every import ends with
 * FilesUpdatedMessage. Driver and task reads and changes are passed on to their own stores, and
 * each task change is saved at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using EvvaZa.Services.EF;
using EvvaZa.Services.Utility;
using PelnoDor.Services;

namespace PelnoDor.Repository
{
    /// <summary>
    /// The program's data folder: download files with their parsed XML, the drivers and vehicles
    /// they belong to (Vehicles.xml), and the tasks.
    /// </summary>
    [Export(typeof(IStorageService))]
    public class StorageService : IStorageService
    {
        private readonly string dataDir;
        private readonly string vehiclesFileName;
        private readonly IDriverStorageProvider driverStorage;
        private readonly ITaskRepository taskRepository;
        private readonly IMessageService messageService;
        /// <summary>
        /// This list is loaded once, in the constructor, and is used as its own lock for every read
        /// and write.
        /// </summary>
        private readonly List<VehicleData> vehicles;

        [ImportingConstructor]
        public StorageService(IConfigurationService configService, IDriverStorageProvider driverStorage, ITaskRepository taskRepository, IMessageService messageService)
        {
            dataDir = configService.DataDir;
            this.driverStorage = driverStorage;
            this.taskRepository = taskRepository;
            this.messageService = messageService;
            vehiclesFileName = Path.Combine(dataDir, "Vehicles.xml");
            vehicles = DataSerializer.DeserializeList<VehicleData>(vehiclesFileName);
        }

        public IEnumerable<DriverData> GetDrivers()
        {
            return driverStorage.GetDrivers();
        }

        public IEnumerable<VehicleData> GetVehicles()
        {
            // Callers get a copy taken under the lock, not the live list.
            lock (vehicles) return vehicles.ToList();
        }

        /// <summary>
        /// Copies the download file into the data folder under a name of its own (card number or
        /// VIN and the reading time), writes the parsed data beside it as XML and records the file
        /// under its driver or vehicle.
        /// </summary>
        public void AddDDD(DateTime now, string dddFileName, DDDFileData fileContent)
        {
            // A card partition takes precedence; only without one is the file treated as a
            // vehicle-unit download.
            var card = fileContent.CardPartition;
            var overview = fileContent.VUPartition.TREP01Partition;
            // A file with neither partition is rejected before anything is written to the data
            // folder.
            if (card == null && overview == null)
                throw new InvalidOperationException("Файл не содержит данных карты или бортового устройства.");

            // The name is the card number or VIN followed by the import time as yyyyMMdd_HHmmss,
            // giving a .ddd and a .xml with the same stem.
            var name = string.Format("{0}_{1:yyyyMMdd_HHmmss}", card != null ? card.Identification.CardNumber : overview.VehicleIdentificationNumber.IdentificationNumber, now);
            var file = new FileData { DDDFileName = name + ".ddd", LogFileName = name + ".xml", ReadingDate = now };
            // The copy overwrites, so a second import of the same identity in the same second
            // replaces the earlier files.
            File.Copy(dddFileName, Path.Combine(dataDir, file.DDDFileName), true);
            XmlSerializerEx.Serialize(fileContent, Path.Combine(dataDir, file.LogFileName));

            if (card != null)
            {
                var id = card.Identification;
                // The holder's name is the surname, a space and the first names, and the import
                // time becomes the reading date, which UpdateDriver only moves forward.
                var driver = driverStorage.UpdateDriver(id.CardNumber, id.CardExpiryDate, now, id.HolderSurname + " " + id.HolderFirstNames);
                driver.Files.Add(file);
                // Save persists Drivers.xml and publishes DriversChangedMessage, which makes the
                // drivers list reload.
                driverStorage.Save();
            }
            else
            {
                lock (vehicles)
                {
                    var vin = overview.VehicleIdentificationNumber.IdentificationNumber;
                    var vehicle = vehicles.FirstOrDefault(v => v.VIN == vin);
                    if (vehicle == null)
                        vehicles.Add(vehicle = new VehicleData { VIN = vin });
                    // Unlike a driver's last reading date, the vehicle's registration number and
                    // reading date are overwritten on every import, even by an older file.
                    vehicle.RegistrationNumber = overview.VehicleRegistrationIdentification.VehicleRegistrationNumber;
                    vehicle.ReadingDate = now;
                    vehicle.Files.Add(file);
                    // Vehicles.xml is written inside the lock, so the saved array matches the
                    // in-memory list.
                    DataSerializer.Serialize(vehicles.ToArray(), vehiclesFileName);
                }
            }
            // This message is published for both card and vehicle files.
            messageService.Publish(new FilesUpdatedMessage());
        }

        public IEnumerable<TaskData> GetTasks()
        {
            return taskRepository.GetTasks();
        }

        public void UpdateTask(TaskData taskData)
        {
            taskRepository.UpdateTask(taskData);
            // Each task change is saved at once; Save publishes TasksChangedMessage when the write
            // succeeds.
            taskRepository.Save();
        }

        public void DeleteTask(Guid guid)
        {
            taskRepository.DeleteTask(guid);
            taskRepository.Save();
        }
    }
}
