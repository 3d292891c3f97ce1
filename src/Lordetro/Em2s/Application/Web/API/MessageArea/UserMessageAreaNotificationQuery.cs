namespace Lordetro.Em2s.Application.Web.API.MessageArea;

/// <summary>
/// Notices that have not ended at Time; a null Time matches all.
/// </summary>
public class UserMessageAreaNotificationQuery
{
    public DateTime? Time { get; set; }
}
