/*
 * Shared task history model for both database providers, with DateTime value converters on the
 * start and end time columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.TasksHistory;

internal class TasksHistoryContext : DbContext
{
    /// <summary>
    /// Takes untyped options so each provider-specific subclass can pass its own typed options
    /// through.
    /// </summary>
    public TasksHistoryContext(DbContextOptions options) : base(options)
    {
    }

    public DbSet<TaskHistoryDb> TaskHistory => this.Set<TaskHistoryDb>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<TaskHistoryDb>(entity =>
        {
            entity.Property(p => p.StartTime).HasConversion<DateTime>(new DbContextDateTimeValueConverter());
            // End time is nullable, so it needs the nullable converter; a task that has not
            // finished keeps a null end time.
            entity.Property(p => p.EndTime).HasConversion<DateTime?>(new DbContextNullableDateTimeValueConverter());
        });
    }
}
