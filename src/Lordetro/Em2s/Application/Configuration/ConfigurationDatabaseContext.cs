using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Configuration;

[ExcludeFromCodeCoverage]
internal abstract class ConfigurationDatabaseContext : DbContext
{
    protected ConfigurationDatabaseContext(DbContextOptions options)
        : base(options)
    {
    }

    public DbSet<ConfigurationVersionDatabase> ConfigurationVersions => Set<ConfigurationVersionDatabase>();

    public DbSet<SimulationDatabase> Simulations => Set<SimulationDatabase>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ConfigurationVersionDatabase>().ToTable("ConfigurationVersion", "em2s");
        modelBuilder.Entity<SimulationDatabase>().ToTable("Simulation", "em2s");

        // Each DateTime column goes through a converter so stored and read dates are handled the
        // same way; nullable columns need their own converter type.
        modelBuilder.Entity<ConfigurationVersionDatabase>(entity =>
        {
            entity.Property(e => e.StartDate).HasConversion<DbContextDateTimeValueConverter>();
            entity.Property(e => e.EndDate).HasConversion<DbContextNullableDateTimeValueConverter>();
            entity.Property(e => e.LastChangesTime).HasConversion<DbContextDateTimeValueConverter>();
            entity.Property(e => e.LastValidationTime).HasConversion<DbContextNullableDateTimeValueConverter>();
            entity.Property(e => e.LastAutoConfigurationTime).HasConversion<DbContextDateTimeValueConverter>();
        });
    }

    /// <summary>
    /// Each provider supplies its own user statistics query.
    /// </summary>
    public abstract UserModificationStatsDatabase GetUserObjectProperties(string userId);
}

internal sealed class ConfigurationVersionDatabase
{
    private string name;
    private string description;
    private int? previousId;
    private readonly System.Collections.ObjectModel.Collection<SimulationDatabase> simulations;

    /// <summary>
    /// LastChangesTime starts at the UTC minimum rather than the default DateTime, so a new version
    /// is treated as never changed and the date converter gets a UTC value.
    /// </summary>
    public ConfigurationVersionDatabase()
    {
        simulations = new System.Collections.ObjectModel.Collection<SimulationDatabase>();

        LastChangesTime = DateTimeHelper.UtcMinValue;
    }

    /// <summary>
    /// Gets or sets the ID.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the previous ID.
    /// </summary>
    public int? PreviousId
    {
        get => this.previousId;

        set
        {
            // The setter validates every assignment, including values Entity Framework loads from
            // the database, so a stored invalid ID makes the read fail.
            ValidationHelper.IsValidId(value, nameof(value));

            this.previousId = value;
        }
    }

    /// <summary>
    /// Gets or sets the start date.
    /// </summary>
    public DateTime StartDate { get; set; }

    /// <summary>
    /// Gets or sets the end date.
    /// </summary>
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name
    {
        get => this.name;

        set
        {
            // Rejects null, empty and whitespace names on every assignment, loads included.
            ValidationHelper.IsNotNullOrWhiteSpace(value, nameof(value));

            this.name = value;
        }
    }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description
    {
        get => this.description;

        set
        {
            // An empty description is allowed; only null is rejected.
            ValidationHelper.IsNotNull(value, nameof(value));

            this.description = value;
        }
    }

    /// <summary>
    /// Gets or sets the last changes time (either the time of the last readings stored in the time series database or the date/time of a configuration change).
    /// </summary>
    public DateTime LastChangesTime { get; set; }

    /// <summary>
    /// Gets or sets the last auto-configuration time.
    /// </summary>
    public DateTime LastAutoConfigurationTime { get; set; }

    /// <summary>
    /// Gets or sets the last validation time (in case the configuration validation succeeded).
    /// </summary>
    public DateTime? LastValidationTime { get; set; }

    /// <summary>
    /// Gets or sets the configuration version save flags flag.
    /// </summary>
    public bool SaveAllEntitiesRequired { get; set; }

    /// <summary>
    /// Nullable and without validation, so versions can exist with no user.
    /// </summary>
    public string? UserId { get; set; }
}
