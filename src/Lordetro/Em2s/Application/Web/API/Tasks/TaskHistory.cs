/*
 * A mutable record of one task run in which EndTime, Duration, Metadata and Logs are nullable.
 * Status takes TaskInstanceStatus from the execution namespace imported here.
 */
using FendaVia.Em2s.Execution;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// One run of a task.
/// </summary>
public class TaskHistory
{
    public Guid TaskId { get; set; }

    public string Name { get; set; } = string.Empty;

    public DateTime StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TimeSpan? Duration { get; set; }

    public TaskInstanceStatus Status { get; set; }

    public object? Metadata { get; set; }

    public IReadOnlyList<TaskLog>? Logs { get; set; }
}
