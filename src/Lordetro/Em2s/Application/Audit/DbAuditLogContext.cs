/*
 * Entity Framework Core context for the audit log table. OnModelCreating maps each property of the
 * audit model to an explicitly named column in the AuditLogs table of the em2s schema.
 */
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.Audit
{
    internal class DbAuditLogContext: DbContext
    {
        public DbAuditLogContext(DbContextOptions<DbAuditLogContext> options)
            : base(options)
        { }

        public virtual DbSet<AuditLogPersistenceModel> AuditLogs { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AuditLogPersistenceModel>(builder => {
                builder.HasKey(k => k.Id);
                builder.Property(p => p.User).HasColumnName(nameof(AuditLogPersistenceModel.User));
                // LogTime is read and written through the nullable DateTime value converter from
                // FendaVia.Em2s.
                builder.Property(p => p.LogTime).HasColumnName(nameof(AuditLogPersistenceModel.LogTime)).HasConversion<FendaVia.Em2s.DbContextNullableDateTimeValueConverter>();
                builder.Property(p => p.CategoryKey).HasColumnName(nameof(AuditLogPersistenceModel.CategoryKey));
                builder.Property(p => p.ActionKey).HasColumnName(nameof(AuditLogPersistenceModel.ActionKey));
                // JsonParameters is the only property whose column name differs from its property
                // name: it is stored in the Parameters column.
                builder.Property(p => p.JsonParameters).HasColumnName("Parameters");
                builder.ToTable("AuditLogs", schema: "em2s");
            });
        }
    }
}
