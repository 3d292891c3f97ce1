using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace FendaVia.Em2s;

/// <summary>
/// Dates are written as UTC and read back with the UTC kind.
/// </summary>
public class DbContextDateTimeValueConverter : ValueConverter<DateTime, DateTime>
{
    public DbContextDateTimeValueConverter()
        : base(v => v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : DateTime.SpecifyKind(v, DateTimeKind.Utc),
               v => DateTime.SpecifyKind(v, DateTimeKind.Utc))
    {
    }
}

/// <summary>
/// The nullable form of <see cref="DbContextDateTimeValueConverter"/>.
/// </summary>
public class DbContextNullableDateTimeValueConverter : ValueConverter<DateTime?, DateTime?>
{
    public DbContextNullableDateTimeValueConverter()
        : base(v => v.HasValue ? (v.Value.Kind == DateTimeKind.Local ? v.Value.ToUniversalTime() : DateTime.SpecifyKind(v.Value, DateTimeKind.Utc)) : v,
               v => DateTimeHelper.SpecifyKind(v, DateTimeKind.Utc))
    {
    }
}
