/*
 * Contract for the storage backend: reads drivers, vehicles and tasks, records a DDD file under a
 * name with a time and its parsed content, and updates or deletes tasks.
 */
using EvvaZa.Services.EF;
using System;
using System.Collections.Generic;

namespace PelnoDor.Repository
{
    public interface IStorageService
    {
        IEnumerable<DriverData> GetDrivers();
        IEnumerable<VehicleData> GetVehicles();
        void AddDDD(DateTime now, string dddFileName, EvvaZa.Services.EF.DDDFileData fileContent);
        IEnumerable<TaskData> GetTasks();

        void UpdateTask(TaskData taskData);
        void DeleteTask(Guid guid);
    }
}
