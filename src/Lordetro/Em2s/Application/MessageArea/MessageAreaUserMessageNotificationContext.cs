/*
 * An EF Core context for user message notifications. Its single set is virtual, and the key,
 * table, column names and date conversions come from UserMessageNotificationConfiguration, applied
 * in OnModelCreating.
 */
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.MessageArea;

internal class MessageAreaUserMessageNotificationContext : DbContext
{
    /// <inheritdoc />
    public MessageAreaUserMessageNotificationContext(DbContextOptions<MessageAreaUserMessageNotificationContext> options)
        : base(options)
    {
    }

    public virtual DbSet<UserMessageNotificationPersistenceModel> UserMessageNotifications => Set<UserMessageNotificationPersistenceModel>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfiguration(new UserMessageNotificationConfiguration());
    }
}
