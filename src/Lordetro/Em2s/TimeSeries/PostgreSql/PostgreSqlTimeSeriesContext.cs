using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// The PostgreSQL time-series database. Columns take the snake case naming convention that its
/// registration and design-time factory set.
/// </summary>
internal class PostgreSqlTimeSeriesContext : DbContext
{
    public PostgreSqlTimeSeriesContext(DbContextOptions<PostgreSqlTimeSeriesContext> options)
        : base(options)
    {
    }

    public DbSet<DataSampleHistorizationOption> DataSampleHistorizationOptions => Set<DataSampleHistorizationOption>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // The explicit table name is kept as written; the naming convention does not rename it.
        modelBuilder.Entity<DataSampleHistorizationOption>().ToTable("DataSampleHistorizationOption", "em2s");
    }
}
