/*
 * Supplies task data by running the repository query inside a started Task, so a caller can await
 * the result instead of blocking on it. Both dependencies are injected by MEF through the
 * importing constructor.
 */
using PelnoDor.Repository;
using PelnoDor.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using PelnoDor.Dialogs;

namespace PelnoDor.Models
{
    [Export(typeof(ITaskListModelService))]
    public class TasksListModelService : ITaskListModelService
    {
        private readonly IConfigurationService configService;
        private readonly ITaskRepository taskRepository;
        private DateTime staleDateLimit;

        [ImportingConstructor]
        public TasksListModelService(IConfigurationService configService, ITaskRepository taskRepository) 
        {
            this.configService = configService;
            this.taskRepository = taskRepository;
            
            // Computed once, from the construction moment. For example, a configured period of 3
            // gives the current time minus three months.
            staleDateLimit = DateTime.Now.AddMonths(-1 * this.configService.FilesStalePeriodInMonth);
        }

        public Task<IEnumerable<TaskData>> GetTasksAsync()
        {
            // If GetTasks throws, the exception is stored in the returned task. It is rethrown
            // when the task is awaited or its Result is read.
            return Task<IEnumerable<TaskData>>.Factory.StartNew(() => 
                this.taskRepository.GetTasks());
        }
    }
}
