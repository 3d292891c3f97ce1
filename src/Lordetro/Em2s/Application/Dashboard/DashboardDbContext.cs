/*
 * Exposes the dashboards as one set and adds value conversions for the created and modified
 * timestamps. A design-time factory builds the context through the Postgres base factory, using
 * options that factory supplies.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Dashboard;

/// <summary>
/// The Dashboard table is mapped by the attributes of <see cref="DashboardEntity"/>.
/// </summary>
internal class DashboardDbContext : DbContext
{
    public DashboardDbContext(DbContextOptions<DashboardDbContext> options)
        : base(options)
    {
    }

    public virtual DbSet<DashboardEntity> Dashboards => Set<DashboardEntity>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<DashboardEntity>(entity =>
        {
            // Both timestamps go through the same converter, so created and modified values are
            // stored the same way.
            entity.Property(e => e.CreatedOn).HasConversion<DbContextDateTimeValueConverter>();
            entity.Property(e => e.ModifiedOn).HasConversion<DbContextDateTimeValueConverter>();
        });
    }
}

[ExcludeFromCodeCoverage]
internal class DashboardDbContextFactory : BasePostgresDbContextFactory<DashboardDbContext>
{
    public DashboardDbContextFactory()
        : base(opt => new DashboardDbContext(opt))
    {
    }
}
