using System;
using System.Collections.Generic;
using EvvaZa.Services.EF;
using PelnoDor.Repository;

namespace PelnoDor.Tests
{
    /// <summary>
    /// Records what is handed to AddDDD. It stands in for the real storage, which needs an
    /// IConfigurationService: that interface has WPF Color members, so no implementation of it
    /// loads under Mono.
    /// </summary>
    class RecordingStorage : IStorageService
    {
        public readonly List<Tuple<string, DDDFileData>> Added = new List<Tuple<string, DDDFileData>>();

        public void AddDDD(DateTime now, string dddFileName, DDDFileData fileContent)
        {
            Added.Add(Tuple.Create(dddFileName, fileContent));
        }

        public IEnumerable<DriverData> GetDrivers() { throw new NotSupportedException(); }
        public IEnumerable<VehicleData> GetVehicles() { throw new NotSupportedException(); }
        public IEnumerable<TaskData> GetTasks() { throw new NotSupportedException(); }
        public void UpdateTask(TaskData taskData) { throw new NotSupportedException(); }
        public void DeleteTask(Guid guid) { throw new NotSupportedException(); }
    }
}
