namespace FendaVia.Em2s.Execution;

/// <summary>
/// State of one run of a task.
/// </summary>
public enum TaskInstanceStatus
{
    Running,
    Completed,
    Failed,
    Cancelled,
}
