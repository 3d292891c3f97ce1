namespace FendaVia.Em2s;

public static class DateTimeHelper
{
    public static readonly DateTime UtcMinValue = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);

    /// <summary>
    /// Keeps null as null; otherwise marks the kind without shifting the value.
    /// </summary>
    public static DateTime? SpecifyKind(DateTime? value, DateTimeKind kind)
    {
        return value.HasValue ? DateTime.SpecifyKind(value.Value, kind) : null;
    }

    /// <summary>
    /// Drops the part below whole seconds, keeping the kind.
    /// </summary>
    public static DateTime RoundToSeconds(this DateTime value)
    {
        return new DateTime(value.Ticks - (value.Ticks % TimeSpan.TicksPerSecond), value.Kind);
    }
}
