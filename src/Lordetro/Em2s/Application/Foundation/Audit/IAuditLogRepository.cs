/*
 * Contract for writing one audit log entry and reading entries back for an AuditLogQuery time
 * range.
 */
namespace Lordetro.Em2s.Application.Foundation.Audit;

public interface IAuditLogRepository
{
    Task CreateAsync(AuditLogModel auditLogModel);

    Task<AuditLogModel[]> GetLogsAsync(AuditLogQuery query);
}
