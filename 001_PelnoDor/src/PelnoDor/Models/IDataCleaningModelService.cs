using System;
using System.Threading.Tasks;

namespace PelnoDor.Models
{
    public interface IDataCleaningModelService
    {
        bool HasStaleData();
        Task<StaleData> FindStaleDataAsync(Action<ProgressState> progressHandler);
        /// <summary>
        /// This takes a StaleData result, and progress is reported through the given action.
        /// </summary>
        Task CleanStaleDataAsync(StaleData staleData, Action<ProgressState> action);
    }
}
