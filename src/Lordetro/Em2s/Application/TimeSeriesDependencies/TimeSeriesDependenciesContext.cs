/*
 * Provides an EF Core context over TimeSeriesDependency rows. Rows are keyed by Id and carry
 * separate indexes on the source and target series ids, so lookups from either end of a dependency
 * can use an index.
 */
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.TimeSeriesDependencies;

internal class TimeSeriesDependenciesContext : DbContext
{
    public TimeSeriesDependenciesContext(DbContextOptions<TimeSeriesDependenciesContext> options)
        : base(options)
    {
    }

    public virtual DbSet<TimeSeriesDependency> TimeSeriesDependencies { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        modelBuilder.Entity<TimeSeriesDependency>(entity =>
        {
            // The anonymous type has a single member, so the key is the single Id column.
            entity.HasKey(e => new
            {
                e.Id,
            });

            entity.HasIndex(e => e.SourceTimeSeriesId);
            entity.HasIndex(e => e.TargetTimeSeriesId);
        });
    }
}
