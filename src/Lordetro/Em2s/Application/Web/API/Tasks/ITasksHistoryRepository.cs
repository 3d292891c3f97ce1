namespace Lordetro.Em2s.Application.Web.API.Tasks;

public interface ITasksHistoryRepository
{
    Task<IReadOnlyCollection<TaskHistory>> QueryTasksHistoriesAsync(TasksHistoryQueryCriteria historyQuery, CancellationToken cancellationToken = default);

    Task SaveTaskHistoryAsync(TaskHistory taskHistory, CancellationToken cancellationToken = default);

    /// <summary>
    /// Removes the finished runs that started and ended by the retention date; returns how many.
    /// </summary>
    Task<int> DeleteTasksHistoriesAsync(DateTime retentionDate, CancellationToken cancellationToken = default);
}
