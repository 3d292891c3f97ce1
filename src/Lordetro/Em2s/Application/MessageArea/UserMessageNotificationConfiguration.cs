/*
 * Maps user message notification rows to the em2s.MessageAreaUserMessageNotification table, keyed
 * by Id, with both StartDate and EndDate passed through DbContextDateTimeValueConverter.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lordetro.Em2s.Application.MessageArea;

internal class UserMessageNotificationConfiguration : IEntityTypeConfiguration<UserMessageNotificationPersistenceModel>
{
    public void Configure(EntityTypeBuilder<UserMessageNotificationPersistenceModel> builder)
    {
        builder.HasKey(m => m.Id);
        builder.Property(m => m.Message).HasColumnName("Message");
        // As in the system configuration, Severity is saved as an int but loaded by index into the
        // array from Enum.GetValues. For example, a stored 0 gives that array's first element.
        builder.Property(m => m.Severity).HasColumnName("Severity").HasConversion(
            s => (int)s,
            s => (NotificationSeverity)(Enum.GetValues(typeof(NotificationSeverity)).GetValue(s) ?? default(NotificationSeverity)));
        builder.Property(m => m.StartDate).HasColumnName("StartDate").HasConversion<FendaVia.Em2s.DbContextDateTimeValueConverter>();
        builder.Property(m => m.EndDate).HasColumnName("EndDate").HasConversion<FendaVia.Em2s.DbContextDateTimeValueConverter>();

        builder.ToTable("MessageAreaUserMessageNotification", "em2s");
    }
}
