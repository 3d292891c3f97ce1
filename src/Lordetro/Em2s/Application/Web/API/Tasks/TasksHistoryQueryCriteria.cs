namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// The time window that task runs must overlap.
/// </summary>
public class TasksHistoryQueryCriteria
{
    public DateTime QueryStartTime { get; set; }

    public DateTime QueryEndTime { get; set; }
}
