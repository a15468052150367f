using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelnoDor.Repository;
using PelnoDor.Services;
using Xunit;

namespace PelnoDor.Tests
{
    /// <summary>
    /// The XML repositories in a data folder of their own.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance, removed with everything in it by Dispose.
        /// </summary>
        readonly string dataDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly MessageService messages = new MessageService();
        readonly List<object> published = new List<object>();

        public RepositoryTests()
        {
            Directory.CreateDirectory(dataDir);
            // Every published message is recorded, so the tests can check how many a Save
            // produced.
            messages.Published += published.Add;
        }

        public void Dispose()
        {
            Directory.Delete(dataDir, true);
        }

        [Fact]
        public void TasksAreAddedEditedDeletedAndKept()
        {
            var tasks = new TaskRepository(dataDir, messages);
            var read = new TaskData { Id = Guid.NewGuid(), Date = new DateTime(2026, 3, 1), Type = "Считать карту", Subject = "Карта водителя" };
            var other = new TaskData { Id = Guid.NewGuid(), Date = new DateTime(2026, 3, 2), Type = "Остальное", Subject = "Прочее" };
            tasks.AddTask(read);
            tasks.AddTask(other);
            // A new object with the same Id replaces the stored task.
            tasks.UpdateTask(new TaskData { Id = read.Id, Date = read.Date, Type = read.Type, Subject = "Считать карту Иванова", Done = true });
            tasks.DeleteTask(other.Id);
            Assert.True(tasks.Save());

            // Four changes and a save publish exactly one message.
            Assert.IsType<TasksChangedMessage>(Assert.Single(published));
            // A second repository over the same folder sees only what Save wrote.
            var kept = new TaskRepository(dataDir, messages);
            var task = Assert.Single(kept.GetTasks());
            Assert.Equal("Считать карту Иванова", task.Subject);
            Assert.True(task.Done);
            // GetById returns the same instance that GetTasks lists.
            Assert.Same(kept.GetTasks().Single(), kept.GetById(read.Id));
            Assert.Null(kept.GetById(other.Id));
        }

        [Fact]
        public void DeletingADriverOrOneOfItsFilesRemovesTheirFiles()
        {
            var drivers = new DriverStorageProvider(dataDir, messages);
            var ivanov = drivers.UpdateDriver("RUD0000000123400", new DateTime(2027, 4, 30), new DateTime(2026, 3, 1), "ИВАНОВ ИВАН");
            var petrov = drivers.UpdateDriver("RUD0000000567800", new DateTime(2028, 1, 31), new DateTime(2026, 3, 2), "ПЕТРОВ ПЕТР");
            // One-letter names let the "?.*" pattern below pick out just these files.
            foreach (var name in new[] { "a", "b", "c" })
            {
                File.WriteAllText(Path.Combine(dataDir, name + ".ddd"), name);
                File.WriteAllText(Path.Combine(dataDir, name + ".xml"), name);
            }
            ivanov.Files.Add(new FileData { DDDFileName = "a.ddd", LogFileName = "a.xml", ReadingDate = new DateTime(2024, 1, 1) });
            ivanov.Files.Add(new FileData { DDDFileName = "b.ddd", LogFileName = "b.xml", ReadingDate = new DateTime(2026, 3, 1) });
            petrov.Files.Add(new FileData { DDDFileName = "c.ddd", LogFileName = "c.xml", ReadingDate = new DateTime(2024, 1, 1) });
            // A later reading moves the last reading date on; an older one does not move it back.
            drivers.UpdateDriver("RUD0000000123400", new DateTime(2027, 4, 30), new DateTime(2025, 1, 1), "ИВАНОВ ИВАН");

            // Deleting a driver's file removes both a.ddd and a.xml. Deleting a driver removes all
            // of its files, here c.ddd and c.xml.
            drivers.DeleteDriverFile("RUD0000000123400", "a.ddd");
            drivers.DeleteDriver("RUD0000000567800");
            Assert.True(drivers.Save());

            Assert.Equal(new[] { "b.ddd", "b.xml" }, Directory.GetFiles(dataDir, "?.*").Select(Path.GetFileName).OrderBy(n => n));
            // Several changes and a save again publish one message.
            Assert.IsType<DriversChangedMessage>(Assert.Single(published));
            var kept = Assert.Single(new DriverStorageProvider(dataDir, messages).GetDrivers());
            Assert.Equal("ИВАНОВ ИВАН", kept.DriverName);
            Assert.Equal(new DateTime(2026, 3, 1), kept.LastReadingDate);
            Assert.Equal("b.ddd", Assert.Single(kept.Files).DDDFileName);
        }
    }
}
