namespace Lordetro.Em2s.Application.Foundation.Audit;

/// <summary>
/// Inclusive time range; a null bound leaves that side open.
/// </summary>
public class AuditLogQuery
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }
}
