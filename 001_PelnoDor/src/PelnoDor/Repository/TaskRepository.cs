/*
 * Keeps the tasks in memory under a lock, loaded from Tasks.xml in the data folder, and hands out
 * copies to readers. Add, update and delete change only memory; Save writes the whole list back
 * and publishes TasksChangedMessage so the task list reloads.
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
    /// Tasks by id, kept in Tasks.xml in the data folder. Save publishes TasksChangedMessage so
    /// the task list reloads.
    /// </summary>
    [Export(typeof(ITaskRepository))]
    public class TaskRepository : ITaskRepository
    {
        private readonly string fileName;
        private readonly IMessageService messageService;
        /// <summary>
        /// This list is used as its own lock for every read and change.
        /// </summary>
        private readonly List<TaskData> tasks;

        [ImportingConstructor]
        public TaskRepository(IConfigurationService configService, IMessageService messageService)
            : this(configService.DataDir, messageService)
        {
        }

        public TaskRepository(string dataDir, IMessageService messageService)
        {
            this.messageService = messageService;
            fileName = Path.Combine(dataDir, "Tasks.xml");
            tasks = DataSerializer.DeserializeList<TaskData>(fileName);
        }

        public IEnumerable<TaskData> GetTasks()
        {
            lock (tasks) return tasks.ToList();
        }

        public TaskData GetById(Guid taskId)
        {
            // Returns null when no task has that id.
            lock (tasks) return tasks.FirstOrDefault(t => t.Id == taskId);
        }

        public void AddTask(TaskData taskData)
        {
            // Unlike UpdateTask, this appends without checking the id, and it does not save.
            lock (tasks) tasks.Add(taskData);
        }

        /// <summary>
        /// Replaces the task of the same id, or adds it when there is none.
        /// </summary>
        public TaskData UpdateTask(TaskData taskData)
        {
            lock (tasks)
            {
                // The id is the only key: a task with a known id replaces the stored instance
                // outright.
                var index = tasks.FindIndex(t => t.Id == taskData.Id);
                if (index < 0)
                    tasks.Add(taskData);
                else
                    tasks[index] = taskData;
                return taskData;
            }
        }

        public void DeleteTask(Guid id)
        {
            // Removes every task with that id; an unknown id leaves the list unchanged.
            lock (tasks) tasks.RemoveAll(t => t.Id == id);
        }

        public bool Save()
        {
            try
            {
                // An IOException is logged and returns false without publishing; other exceptions
                // propagate to the caller.
                lock (tasks)
                    DataSerializer.Serialize(tasks.ToArray(), fileName);
            }
            catch (IOException ex)
            {
                ExceptionHandling.Log(ex);
                return false;
            }
            messageService.Publish(new TasksChangedMessage());
            return true;
        }
    }
}
