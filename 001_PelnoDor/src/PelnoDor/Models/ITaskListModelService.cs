/*
 * Contract for loading the task list asynchronously as TaskData items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelnoDor.Repository;

namespace PelnoDor.Models
{
    public interface ITaskListModelService
    {
        Task<IEnumerable<TaskData>> GetTasksAsync();
    }
}
