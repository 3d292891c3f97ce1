namespace Lordetro.Em2s.Application.Foundation.MessageArea;

/// <summary>
/// A notice raised by the system from a message definition and its parameters.
/// </summary>
public class SystemMessageNotificationModel
{
    public Guid Id { get; set; }

    public string DefinitionKey { get; set; } = string.Empty;

    public IReadOnlyList<object> Parameters { get; set; } = [];

    public NotificationSeverity Severity { get; set; }

    public DateTime EndDate { get; set; }

    public Guid? HierarchyNodeId { get; set; }

    public IReadOnlyDictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
}
