/*
 * Entity Framework Core context that exposes the stored user settings rows and maps them to the
 * UserSettings table in the em2s schema.
 */
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.Settings;

internal class UserSettingsContext : DbContext
{
    public UserSettingsContext(DbContextOptions<UserSettingsContext> options) : base(options)
    {
    }

    public virtual DbSet<DbUserSettings> UserSettings { get; set; } = null!;

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Schema and table are fixed here, so a database that keeps this table elsewhere needs
        // this mapping changed.
        modelBuilder.Entity<DbUserSettings>().ToTable("UserSettings", "em2s");
    }
}
