/*
 * Contract for task persistence: list tasks, fetch one by id, add, update and delete tasks, and
 * persist changes through Save.
 */
using System;
using System.Collections.Generic;

namespace PelnoDor.Repository
{
    public interface ITaskRepository
    {
        IEnumerable<TaskData> GetTasks();
        TaskData UpdateTask(TaskData taskData);

        void DeleteTask(Guid id);

        bool Save();

        TaskData GetById(Guid taskId);
        void AddTask(TaskData taskData);
    }
}
