/*
 * An EF Core context for system message notifications. Its single set is virtual, and the key,
 * table, column names and conversions come from SystemMessageNotificationConfiguration, applied in
 * OnModelCreating.
 */
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.MessageArea;

internal class MessageAreaSystemMessageNotificationContext : DbContext
{
    /// <inheritdoc />
    public MessageAreaSystemMessageNotificationContext(DbContextOptions<MessageAreaSystemMessageNotificationContext> options)
        : base(options)
    {
    }

    public virtual DbSet<SystemMessageNotificationPersistenceModel> SystemMessageNotifications => Set<SystemMessageNotificationPersistenceModel>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfiguration(new SystemMessageNotificationConfiguration());
    }
}
