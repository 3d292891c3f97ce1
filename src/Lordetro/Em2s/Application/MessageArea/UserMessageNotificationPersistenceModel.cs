/*
 * Stored shape of a user message notification; the management repository filters its rows on
 * EndDate.
 */
namespace Lordetro.Em2s.Application.MessageArea;

internal class UserMessageNotificationPersistenceModel
{
    public Guid Id { get; init; }
    public NotificationSeverity Severity { get; set; }
    public string Message { get; set; } = string.Empty;
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    
}
