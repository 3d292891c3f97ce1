namespace Lordetro.Em2s.Application;

/// <summary>
/// Severity of a message-area notification; stored as its position in this order.
/// </summary>
public enum NotificationSeverity
{
    Information,
    Warning,
    Error,
}
