/*
 * An immutable user notice. The constructor is private, so code builds one only through Create,
 * and every property is get-only and set once from Create's arguments. Create passes its values
 * through unchanged; nothing here compares StartDate with EndDate or checks the message.
 */
namespace Lordetro.Em2s.Application.Web.API.MessageArea;

/// <summary>
/// A notice written by a user, shown from its start date to its end date.
/// </summary>
public class UserMessageAreaNotification
{
    private UserMessageAreaNotification(Guid id, string message, NotificationSeverity severity, DateTime startDate, DateTime endDate)
    {
        this.Id = id;
        this.Message = message;
        this.Severity = severity;
        this.StartDate = startDate;
        this.EndDate = endDate;
    }

    public Guid Id { get; }

    public string Message { get; }

    public NotificationSeverity Severity { get; }

    public DateTime StartDate { get; }

    public DateTime EndDate { get; }

    public static UserMessageAreaNotification Create(Guid id, string message, NotificationSeverity severity, DateTime startDate, DateTime endDate)
    {
        return new UserMessageAreaNotification(id, message, severity, startDate, endDate);
    }
}
