namespace Lordetro.Em2s.Application.Foundation.Audit;

/// <summary>
/// One audited action of a user.
/// </summary>
public class AuditLogModel
{
    public string User { get; set; } = string.Empty;

    public DateTime LogTime { get; set; }

    public string CategoryKey { get; set; } = string.Empty;

    public string ActionKey { get; set; } = string.Empty;

    public object[] Parameters { get; set; } = [];
}
