/*
 * Stores and reads audit log entries through an Entity Framework Core context, converting between
 * the application's AuditLogModel and its stored form. Writing maps a model, adds it and saves at
 * once. Reading filters rows by a time range, then maps each one back, with Parameters serialized
 * to JSON text on the way in and deserialized on the way out.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Em2s.Application.Foundation.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Audit
{
    internal sealed class AuditLogRepository : IAuditLogRepository
    {
        private readonly DbAuditLogContext context;

        public AuditLogRepository(DbAuditLogContext context)
        {
            this.context = context;
        }

        public async Task CreateAsync(AuditLogModel auditLogModel)
        {
            AuditLogPersistenceModel persistenceModel = MapToAuditLogPersistenceModel(auditLogModel);

            await context.AuditLogs.AddAsync(persistenceModel);
            // Each CreateAsync call commits on its own, so the entry is written before the
            // returned task completes.
            await context.SaveChangesAsync();
        }

        public async Task<AuditLogModel[]> GetLogsAsync(AuditLogQuery query)
        {
            // A null StartTime or EndTime falls back to DateTime.MinValue or DateTime.MaxValue,
            // leaving that side open. Both bounds are inclusive, so a log at exactly EndTime is
            // returned, and no sort order is applied.
            AuditLogPersistenceModel[] auditLogsPersistence =
                await context.AuditLogs.Where(x => x.LogTime >= (query.StartTime ?? DateTime.MinValue)
                    && x.LogTime <= (query.EndTime ?? DateTime.MaxValue))
                .ToArrayAsync();

            List<AuditLogModel> auditLogs = new List<AuditLogModel>();

            foreach (AuditLogPersistenceModel auditLogPersistence in auditLogsPersistence)
                auditLogs.Add(MapToAuditLogModel(auditLogPersistence));

            return auditLogs.ToArray();
        }

        /// <summary>
        /// Inverse of MapToAuditLogPersistenceModel: copies the four plain fields and turns the
        /// stored JSON text back into Parameters.
        /// </summary>
        private static AuditLogModel MapToAuditLogModel(AuditLogPersistenceModel auditLogPersistenceModel)
        {
            return new AuditLogModel()
            {
                User = auditLogPersistenceModel.User,
                LogTime = auditLogPersistenceModel.LogTime,
                ActionKey = auditLogPersistenceModel.ActionKey,
                CategoryKey = auditLogPersistenceModel.CategoryKey,
                Parameters = ParametersSerialization.Deserialize(auditLogPersistenceModel.JsonParameters)
            };
        }

        private static AuditLogPersistenceModel MapToAuditLogPersistenceModel(AuditLogModel auditLogModel)
        {
            return new AuditLogPersistenceModel()
            {
                User = auditLogModel.User,
                LogTime = auditLogModel.LogTime,
                ActionKey = auditLogModel.ActionKey,
                CategoryKey = auditLogModel.CategoryKey,
                JsonParameters = ParametersSerialization.Serialize(auditLogModel.Parameters)
            };
        }
    }
}
