/*
 * Entity Framework context mapping connector statuses to the em2s.ConnectorStatus table, plus a
 * factory that builds it through the shared Postgres base factory.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.ConnectorStatus;

internal class ConnectorStatusDbContext : DbContext
{
    public ConnectorStatusDbContext(DbContextOptions<ConnectorStatusDbContext> options)
        : base(options)
    {
    }

    public virtual DbSet<ConnectorStatusModel> ConnectorStatus => Set<ConnectorStatusModel>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ConnectorStatusModel>(entity =>
        {
            // ConnectorId alone is the primary key, so each connector has at most one status row.
            entity.HasKey(e => new { e.ConnectorId });

            entity.Property(e => e.Status);

            entity.ToTable("ConnectorStatus", "em2s");
        });
    }
}

[ExcludeFromCodeCoverage]
internal class ConnectorStatusDbContextFactory : BasePostgresDbContextFactory<ConnectorStatusDbContext>
{
    public ConnectorStatusDbContextFactory()
        : base(options => new ConnectorStatusDbContext(options))
    {
    }
}
