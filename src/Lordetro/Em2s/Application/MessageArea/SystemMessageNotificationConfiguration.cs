/*
 * Maps system message notification rows to the em2s.MessageAreaSystemMessageNotification table
 * with Id as the key and explicit column names. It adds value conversions for severity, end date
 * and the attribute map.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lordetro.Em2s.Application.MessageArea;

internal class SystemMessageNotificationConfiguration : IEntityTypeConfiguration<SystemMessageNotificationPersistenceModel>
{
    public void Configure(EntityTypeBuilder<SystemMessageNotificationPersistenceModel> builder)
    {
        builder.HasKey(m => m.Id);
        builder.Property(m => m.DefinitionKey).HasColumnName("DefinitionKey");
        // Severity is written as its int value but read back by index into the array
        // Enum.GetValues returns, so a stored 1 yields the element at index 1 of that array.
        builder.Property(m => m.Severity).HasColumnName("Severity").HasConversion(
            s => (int)s,
            s => (NotificationSeverity)(Enum.GetValues(typeof(NotificationSeverity)).GetValue(s) ?? default(NotificationSeverity)));
        builder.Property(m => m.EndDate).HasColumnName("EndDate")
            .HasConversion<FendaVia.Em2s.DbContextDateTimeValueConverter>();
        // The JsonParameters property is stored in a column named Parameters, not JsonParameters.
        builder.Property(p => p.JsonParameters).HasColumnName("Parameters");
        builder.Property(m => m.HierarchyNodeId).HasColumnName("HierarchyNodeId");
        // Attributes are stored as a JSON string. If the stored JSON deserializes to null, an
        // empty dictionary takes its place.
        builder.Property(m => m.Attributes).HasColumnName("Attributes").HasConversion(
            dc => Serialize(dc),
            dc => Deserialize<Dictionary<string, string>>(dc) ?? new Dictionary<string, string>());
        builder.ToTable("MessageAreaSystemMessageNotification", "em2s");
    }

    private static T? Deserialize<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json);
    }
    
    private static string Serialize<T>(T value)
    {
        return JsonSerializer.Serialize(value);
    }
}
