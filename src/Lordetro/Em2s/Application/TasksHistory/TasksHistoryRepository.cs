/*
 * Reads, writes and purges task history rows through the shared context, converting each row to
 * and from the API model. Metadata and logs are kept as JSON text columns. Each save or delete
 * call commits its own changes.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;

using Microsoft.EntityFrameworkCore;

using Newtonsoft.Json;

using Lordetro.Em2s.Application.Web.API.Tasks;

using DataModelTaskHistory = Lordetro.Em2s.Application.Web.API.Tasks.TaskHistory;

namespace Lordetro.Em2s.Application.TasksHistory;

internal class TasksHistoryRepository : ITasksHistoryRepository
{
    private readonly TasksHistoryContext context;
    /// <summary>
    /// Auto writes a type name only when the runtime type differs from the declared one, so
    /// polymorphic metadata keeps its concrete type in the stored JSON.
    /// </summary>
    private readonly JsonSerializerSettings serializerSettings;
    /// <summary>
    /// Reading with None ignores stored type names, so metadata comes back as plain JSON objects
    /// instead of the original types.
    /// </summary>
    private readonly JsonSerializerSettings deserializerSettings;

    public TasksHistoryRepository(TasksHistoryContext context)
    {
        this.context = context;
        this.serializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };
        this.deserializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None
        };
    }

    public async Task<IReadOnlyCollection<DataModelTaskHistory>> QueryTasksHistoriesAsync(TasksHistoryQueryCriteria historyQuery, CancellationToken cancellationToken = default)
    {
        // Keeps tasks that overlap the query window. For a window from 10:00 to 12:00, a task
        // running 09:00 to 10:30 passes both parts. A task that starts at 13:00 with a null end
        // time fails the second part and is left out.
        Expression<Func<TaskHistoryDb, bool>> query = history =>
                                                      (history.StartTime >= historyQuery.QueryStartTime || history.EndTime >= historyQuery.QueryStartTime) &&
                                                      (history.StartTime <= historyQuery.QueryEndTime || (history.EndTime <= historyQuery.QueryEndTime && history.EndTime != null));
        // The JSON parsing sits in the final Select, which EF Core evaluates on the client after
        // the rows are read.
        DataModelTaskHistory[] tasksHistory = await this.context.TaskHistory.Where(query).Select(db => new DataModelTaskHistory
        {
            Name = db.Name,
            TaskId = db.TaskId,
            StartTime = db.StartTime,
            EndTime = db.EndTime,
            Duration = db.Duration,
            Status = db.Status,
            Metadata = db.Metadata == null ? null : JsonConvert.DeserializeObject<object>(db.Metadata, this.deserializerSettings)!,
            Logs = db.Logs == null ? null : JsonConvert.DeserializeObject<IReadOnlyList<TaskLog>>(db.Logs)
        }).ToArrayAsync(cancellationToken);
        return new ReadOnlyCollection<DataModelTaskHistory>(tasksHistory);
    }

    /// <summary>
    /// Metadata is serialized with type names, while logs are serialized with default settings.
    /// Null values stay null in the columns.
    /// </summary>
    public async Task SaveTaskHistoryAsync(DataModelTaskHistory taskHistory, CancellationToken cancellationToken = default)
    {
        var jsonMetadata = taskHistory.Metadata != null
            ? JsonConvert.SerializeObject(taskHistory.Metadata, this.serializerSettings)
            : null;

        string? jsonLogs = taskHistory.Logs != null ? JsonConvert.SerializeObject(taskHistory.Logs) : null;

        await this.context.TaskHistory.AddAsync(new TaskHistoryDb
        {
            TaskId = taskHistory.TaskId,
            Name = taskHistory.Name,
            StartTime = taskHistory.StartTime,
            EndTime = taskHistory.EndTime,
            Duration = taskHistory.Duration,
            Status = taskHistory.Status,
            Metadata = jsonMetadata,
            Logs = jsonLogs
        }, cancellationToken);
        // Commits at once, so each history entry is saved in its own call.
        await this.context.SaveChangesAsync(cancellationToken);
    }

    public async Task<int> DeleteTasksHistoriesAsync(DateTime retentionDate, CancellationToken cancellationToken = default)
    {
        // A null end time makes the comparison false, so running tasks are kept. Matching rows are
        // loaded and tracked before removal, and their count is returned.
        var tasksToDelete = await this.context.TaskHistory.Where(t => t.StartTime <= retentionDate && t.EndTime <= retentionDate).ToArrayAsync(cancellationToken);
        this.context.RemoveRange(tasksToDelete);
        await this.context.SaveChangesAsync(cancellationToken);
        return tasksToDelete.Length;
    }
}
